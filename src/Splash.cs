/*
 * Keeps the splash's parent alive across scene loads, loads the "Main" scene and fades in the
 * first logo. One second after Main loads, RemoveSplash plays timed scale tweens and then destroys
 * the splash object.
 */
using Fenlera;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class Splash : MonoBehaviour
{
    public Image bg;
    public Image logo1;
    public Image peachBG;
    public Image logo2;

    public static GameObject splash;

    void Start()
    {
        splash = this.gameObject;

        DontDestroyOnLoad(gameObject.transform.parent.gameObject);
        // Registered before LoadScene, so the handler is in place when Main's sceneLoaded fires.
        SceneManager.sceneLoaded += SceneManager_sceneLoaded;
        SceneManager.LoadScene("Main");

        logo1.DOFade(1f, 0.2f).OnComplete(() => { });
    }

    void OnDestroy()
    {
        SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
    }

    private void SceneManager_sceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.name == "Main")
        {
            Invoke("RemoveSplash", 1f);
        }
    }

    void RemoveSplash()
    {
        // Timings from this call: peachBG grows from 0.35 to 0.8 s and logo2 turns and grows from
        // 0.85 to 1.3 s. logo2 then shrinks from 2.3 to 2.65 s and peachBG from 2.55 to 2.9 s,
        // after which the object is destroyed.
        peachBG.transform.DOScale(1f, 0.45f).SetDelay(0.35f).SetEase(Ease.InCubic).OnComplete(() => { });
        logo2.transform.DORotate(Vector3.zero, 0.45f).SetDelay(0.85f).SetEase(Ease.OutBack);
        logo2.transform.DOScale(1f, 0.45f).SetDelay(0.85f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            bg.gameObject.SetActive(false);
            logo1.gameObject.SetActive(false);
            logo2.transform.DOScale(0f, 0.35f).SetDelay(1.00f).SetEase(Ease.InBack).OnComplete(() => { });

            peachBG.transform.DOScale(0f, 0.35f).SetDelay(1.25f).SetEase(Ease.OutCubic).OnComplete(() =>
            {
                Destroy(gameObject);
            });
        });

    }
}
