/*
 * Extends the navigation stack so that the header buttons and the modal blur follow the view on
 * top, and maps the Escape key to back navigation. Pushing a non-modal WBViewController sets back
 * and settings button visibility from that view. Pushing or popping a modal with modalBlur starts
 * or ends the background blur. Escape first dismisses an open alert and otherwise calls the top
 * view's OnBackButtonPressed; SetAllowEscapeButtonBackNavigation can switch it off.
 */
using Fenlera;
using System.Linq;
using UnityEngine;

public class WBNavigationManager : NavigationManager
{
    public WB2GameController gameController;
    public RankDataSource packList;
    public LevelDataSource levelList;

    public GameObject backButton;
    public GameObject settingsButton;

    public ModalBackgroundController modalBackgroundBlurController;


    private bool allowEscapeButtonBackNavigation = true;

    public override void Awake()
    {
		bool isFTUE = false;

		// The first-start branch builds the stack directly as root, pack list, level list and game
		// view, and hides the root. It fills in the first level 0.6 seconds later through
		// InitViewsInStack instead of calling base.Awake.
		if (isFTUE && PlayerPrefs.GetInt ("firstStartDone", 0) == 0) {

			rootViewController.gameObject.SetActive (false);
			this.viewControllerStack.Add (rootViewController);
			this.viewControllerStack.Add (packList.GetComponent<Fenlera.ViewController>());
			this.viewControllerStack.Add (levelList.GetComponent<Fenlera.ViewController>());


			// push level
			var viewController = gameController.GetComponent<Fenlera.ViewController>();

			InvokePushOnViewController(viewController);

			this.viewControllerStack.Add(viewController);

			this.Invoke ("InitViewsInStack", 0.6f);
		} else {
			base.Awake ();
		}
        // Set on every Awake, so the first-start branch is skipped after any launch.
        PlayerPrefs.SetInt("firstStartDone", 1);
    }

    void InitViewsInStack()
    {
        // Always opens the first pack and the first level in it.
        Pack pack = Syreza.MasterCommanderBase.Instance.LevelManagerMain.GetPack(0);
        this.levelList.Init(pack);

        Level level = Syreza.MasterCommanderBase.Instance.LevelManagerMain.GetLevelInPack(0,0);

        gameController.gameObject.SetActive(true);
        gameController.InitLevel(level);

        HeaderTitleActivator activator = gameController.GetComponent<HeaderTitleActivator>();
        if(activator != null)
        {
            activator.OnWillShow();
        }
    }
    
    public static WBNavigationManager Instance
    {
        get
        {
            // The cast throws InvalidCastException if the registered NavigationManager is a
            // different subclass.
            return (WBNavigationManager)Singleton<NavigationManager>.Instance;
        }
    }

    public ViewController ActiveView()
    {
        // Enumerable.Last throws InvalidOperationException when the stack is empty.
        return viewControllerStack.Last();
    }
        
    void Update()
    {
        // On Android the back key reports as KeyCode.Escape.
        if (Input.GetKeyDown(KeyCode.Escape) && allowEscapeButtonBackNavigation)
        {
            if (Singleton<AlertViewManagerNew>.Instance.IsShowingAlert)
            {
                Singleton<AlertViewManagerNew>.Instance.DismissCurrentAlert();
            }
            else if (viewControllerStack.Count > 0)
            {
                viewControllerStack.Last().OnBackButtonPressed();
            }
        }
    }

    protected override void InvokePushOnViewController(ViewController viewControllerToPush)
    {
        base.InvokePushOnViewController(viewControllerToPush);

        var wbViewController = viewControllerToPush as Syreza.WBViewController;

        // Modal views leave both header buttons unchanged.
        if(!wbViewController.isModal) 
        {
            backButton.CustomActivate(wbViewController.showBackButton);
            settingsButton.CustomActivate(wbViewController.showSettingsButton);
        }
        else 
        {
            if(wbViewController.modalBlur) 
            {
                modalBackgroundBlurController.OnModalWillShow();
            }
        }
    }

    protected override void InvokePopOnViewController(ViewController viewControllerToPop)
    {   
        base.InvokePopOnViewController(viewControllerToPop);

        var wbViewController = viewControllerToPop as Syreza.WBViewController;

        if(wbViewController.isModal && wbViewController.modalBlur) {
            modalBackgroundBlurController.OnModalWillHide();
        }
    }

    public void BlurBackground(bool blur)
    {
        // Sets blurAndZoom for good, so later modal pushes and pops also use the animated blur.
        modalBackgroundBlurController.blurAndZoom = true;
        if (blur) {
          modalBackgroundBlurController.OnModalWillShow();
        }
        else {
          modalBackgroundBlurController.OnModalWillHide();
        }
    }

    public void SetAllowEscapeButtonBackNavigation(bool allow)
    {
        allowEscapeButtonBackNavigation = allow;
    }
}
