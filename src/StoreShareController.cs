/*
 * Offers sharing to Facebook or Twitter in return for hints while the player's hintShareRemaining
 * count is positive. After a successful share, the navigation stack is popped and 10 hints are
 * requested from the server. Only when the server confirms is the remaining count decremented and
 * saved and a toast shown. UpdateVisibility hides the panel when no shares are left, and otherwise
 * removes the Twitter option and shrinks the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using Fenlera;
using Syreza;
using Spitfire;

public class StoreShareController : MonoBehaviour {

    bool hasTwitter;
    Localization localisation;
    UserProperties userProperties;

    [SerializeField]
    GameObject facebookOption;
    [SerializeField]
    GameObject twitterOption;
    [SerializeField]
    Text fbHintsText;

    void Start()
    {
        this.userProperties = UserPropertiesBase<UserProperties>.Instance;
        this.localisation = Singleton<MasterCommanderBase>.Instance.Localization;
        // OnEnable runs before Start, when localisation is still null, so the first text update
        // happens here.
        UpdateTexts();
        
    }

    public void UpdateVisibility()
    {
        if (!this.HasShareRemaining())
        {
            this.gameObject.SetActive(false);
        }
        else
            TryRemoveTwitter();
    }
    
    void OnEnable()
    {
        UpdateTexts();
    }

    void UpdateTexts()
    {
        if (fbHintsText != null && localisation != null)
            fbHintsText.text = "10 " + localisation.GetString("game_hints").ToUpper();
    }

    void TryRemoveTwitter()
    {
        if (twitterOption != null)
        {
            Destroy(twitterOption);
            RectTransform rectTransform = (RectTransform)this.transform;
            // For example, a panel height of 300 and a Facebook option height of 100 give a new
            // height of 200.
            float change = rectTransform.sizeDelta.y - ((RectTransform)facebookOption.transform).sizeDelta.y;
            rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, change);
        }
        hasTwitter = false;
    }

    public bool HasShareRemaining()
    {
        return this.userProperties.playerProgress.hintShareRemaining > 0;
    }

    public void ShareOnFacebookAction()
    {
        string format = localisation.GetString("share_message");
        // Replaces every "%d" in the localised message with the brain size.
        string thisBrainSize = format.Replace("%d", userProperties.playerProgress.brainSize.ToString());

        string appLink = Environment.GetParameterValue("download.url");
        string image = "https://assets.example/facebook/wordbrain/logothemes.png";
        string component1 = "WordBrain Themes";
        Social.Instance.FacebookShareToFeed(appLink, component1, thisBrainSize, image, delegate (bool success)
       {
            if (success)
           {
            Singleton<NavigationManager>.Instance.Pop();
                // The server grant is separate from the share result; the hint counter changes
                // only if the server reports success.
                Spitfire.UserMethods.GiveHints(10, HintDepositRequest.FACEBOOK_SHARE, delegate (bool result)
                {
                    if (result)
                    {
                        userProperties.playerProgress.hintShareRemaining -= 1;
                        userProperties.Save();
                        var hintsAddedMessage = localisation.GetString("hints_purchase_toast");
                        // Fills "{0}" in the localised toast text with 10.
                        var toastMessage = string.Format(hintsAddedMessage, 10);
                        Singleton<Notifier>.Instance.Toast(toastMessage);
                    }
                });
            }
        });
    }

    public void ShareOnTwitterAction()
    {
        string format = localisation.GetString("share_message_short");
        string thisBrainSize = format.Replace("%d", userProperties.playerProgress.brainSize.ToString());
        Social.Instance.TwitterShare(thisBrainSize, delegate (bool success)
        {
            if (success)
            {
                Singleton<NavigationManager>.Instance.Pop();

                Spitfire.UserMethods.GiveHints(10, HintDepositRequest.TWITTER_SHARE, delegate (bool successServer)
                {
                    if (successServer)
                    {

                        userProperties.playerProgress.hintShareRemaining -= 1;
                        userProperties.Save();
                        var hintsAddedMessage = localisation.GetString("hint_purchase_toast");
                        var toastMessage = string.Format(hintsAddedMessage, 10);
                        Singleton<Notifier>.Instance.Toast(toastMessage);
                    }
                });
            }
            else
            {
                // This failure toast appears when the Twitter share itself fails; it does not
                // cover a failed server grant.
                Singleton<Notifier>.Instance.Toast("Failed to give hints..");
            }
        }, null, null);
    }

}
