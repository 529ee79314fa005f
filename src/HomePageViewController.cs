/*
 * Serves the home screen: it finds its bottom page bar and feed table components on the same
 * GameObject on first use, holds Inspector-assigned UI references for currency, loading and
 * category toggles, and passes bottom bar scene choices to the inherited LoadScene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class HomePageViewController : ViewController
{
    
    BottomPageBarView _bottomPageBar;
    public BottomPageBarView BottomPageBar
    {
        get
        {
            // GetComponent runs again on each access while the cache is still null, such as when
            // the component is missing.
            if (_bottomPageBar == null)
            {
                _bottomPageBar = this.gameObject.GetComponent<BottomPageBarView>();
            }
            return _bottomPageBar;
        }
    }

    HomePageNewFeedTableViewController tableView;
    public HomePageNewFeedTableViewController TableView
    {
        get
        {
            if (tableView == null)
            {
                // Same lazy lookup as BottomPageBar.
                tableView = this.gameObject.GetComponent<HomePageNewFeedTableViewController>();
            }
            return tableView;

        }
    }

    public Text UserCoins;
    public Text UserGems;
    public Text LoadingText;
    public ToggleGroup CategoryToggleGP;
    public Toggle HotPetToggle;
    public Toggle FollowingToggle;
    public Toggle NewPetToggle;
    public GameObject LoadingGO;
    bool reloading = false;
    HomeScene CurrentSceneInfo = null;


    [SerializeField]
    Animation anim;

    /// <summary>
    /// Opens the screen the bottom bar's tapped button names.
    /// </summary>
    private void BottomBarLoadScene(eScene clickedScene)
    {
        LoadScene(clickedScene);
    }
}
