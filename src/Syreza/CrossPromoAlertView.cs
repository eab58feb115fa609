/*
 * Alert view showing one of two game ads. Init activates the chosen game's ad object, hides the
 * other, and sets its body from a localized format string with the free-hint count inserted. A
 * GameAd value other than these two leaves both objects and the text untouched.
 */
using UnityEngine;
using System.Collections;
using Fenlera;

namespace Syreza
{
    public class CrossPromoAlertView : ChoiceAlertViewNew
    {
        [SerializeField]
        private GameObject ruzzleAd;

        [SerializeField]
        private GameObject potionPopAd;  

        public void Init(CrossPromoManager.GameAd gameAd, int freeHints)
        {
            switch (gameAd)
            {
                case CrossPromoManager.GameAd.Ruzzle :  
                    ruzzleAd.SetActive(true);
                    potionPopAd.SetActive(false);
                    StartCoroutine(SetText(ruzzleAd, string.Format(Singleton<MasterCommanderBase>.Instance.Localization.GetString("game_ad_ruzzle"), freeHints))); 
                    break; 

                case CrossPromoManager.GameAd.PotionPop :
                    ruzzleAd.SetActive(false);
                    potionPopAd.SetActive(true);
                    StartCoroutine(SetText(potionPopAd, string.Format(Singleton<MasterCommanderBase>.Instance.Localization.GetString("game_ad_potion_pop"), freeHints)));
                    break; 
            }            
        }

        private IEnumerator SetText(GameObject gameAd, string bodyText)
        {
            // Waiting until the end of the frame lets the ad object activated in Init finish its
            // frame before the first child Text it holds is overwritten.
            yield return new WaitForEndOfFrame();
            var txt = gameAd.GetComponentInChildren<UnityEngine.UI.Text>();
            txt.text = bodyText;  
        }  
    } 
}
