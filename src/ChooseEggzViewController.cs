/*
 * Shows the user's coin and gem balances from the DBUserMgr singleton in two text labels; Start
 * caches the BottomPageBarView on the same GameObject, then fills the labels.
 */
using System;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class ChooseEggzViewController : ViewController {

    public Text UserCoins;
    public Text UserGems;

    BottomPageBarView BottomPageBar;

    // Use this for initialization
    void Start () {
        BottomPageBar = this.gameObject.GetComponent<BottomPageBarView>();
        this.SetUpDefaultUI();
    }

    /// <summary>
    /// Repeats SetUpDefaultUI's refresh; String.Format with "{0}" renders each balance as plain
    /// text.
    /// </summary>
    private void OnGetSelfBankBalance(){
        DBUserMgr userMgr = DBUserMgr.Instance;
        UserCoins.text = String.Format("{0}",userMgr.Coins);
        UserGems.text = String.Format("{0}",userMgr.Gems);
    }

    private void SetUpDefaultUI(){
        DBUserMgr userMgr = DBUserMgr.Instance;
        UserCoins.text = String.Format("{0}",userMgr.Coins);
        UserGems.text = String.Format("{0}",userMgr.Gems);
    }
}
