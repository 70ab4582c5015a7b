/*
 * Drives one building entry's button: it shows the price labels and decides what a click does.
 * Setting BuildingInfo refreshes the labels at once, and OnEnable plus every LateUpdate refresh
 * them again, so built counts and player level stay current. A click needs the player's level to
 * reach the building's level. At the maximum built count a click spends gems on BuyPrice.
 * Otherwise it opens the BuildingMap placement panel when gold and gems cover the costs, or else
 * opens the shop. No currency is spent when the panel opens; BuildingMap.Build charges the costs
 * later.
 */
using Libs;
using Libs.Unity.Attributes;
using MyDebuger;
using Voxel.Module.Building;
using Debuger = MyDebuger.Debuger;

[UnityEngine.RequireComponent(typeof (UIButton))]
public class BuildingButton : YcBehaviour
{ // control building button state and its cost label display.

    #region Components

    [MonoBean] private ShopPanel _shopPanel;

    [MonoBean] private BuildingMap map;
    public Player _player;
    public BuildingManager _manager;

    private UIButton _button;
    private BuildingInfo _buildingInfo;

    public UILabel Gem;
    public UILabel Gold;
    public UnityEngine.GameObject Free;
    private UIButtonColor.State _state;

    #endregion

    #region Properties

    public BuildingInfo BuildingInfo
    {
        get { return _buildingInfo; }
        set
        {
            // Null is ignored, so the previous building stays shown. Assigning the same reference
            // skips the refresh.
            if (value == null) return;
            if (_buildingInfo != value)
            {
                _buildingInfo = value;
                UpdateState();
            }
        }
    }

    #endregion
    protected override void Awake()
    {
        base.Awake();

        // UpdateState repeats this lookup, so the button is found whichever of the two runs first.
        if (_button == null)
        {
            _button = GetComponent<UIButton>();
        }

        _button.onClick.Add(new EventDelegate(OnClickEvent));

    }


    private void OnClickEvent()
    {
        // A lower player level makes the click do nothing, even when the max-count branch of
        // UpdateState left the button enabled.
        if (_player.Level >= BuildingInfo.Level)
        { // level of user must be higher than building.
            if (_manager.GetCount(BuildingInfo.BuildingName) >= _manager.GetMaxCount(BuildingInfo))
            { // count fo already built is equal or greater than MaxCount.
                if (_player.Backpack.Gem >= BuildingInfo.BuyPrice)
                { // Can I buy it?
                    _player.Backpack.Gem -= BuildingInfo.BuyPrice;
                    // Buying a further building is paid with BuyPrice in gems only, whatever
                    // CostGold and CostGem say.
                    _manager.BuyBuiding(BuildingInfo);
                }
                else
                { // Can not met the purchase standard.
                    _shopPanel.ShowGem();
                }
            }
            else
            {
                // Is there enough money?
                if (_player.Backpack.Gold >= BuildingInfo.CostGold && _player.Backpack.Gem >= BuildingInfo.CostGem)
                {
                    // It is assigned the value of building Info, and displays the current dialog..
                    map.Show(BuildingInfo);
                }
                // Money ~~ not enough.
                // money is not enough with gem.
                else if (_player.Backpack.Gem < BuildingInfo.CostGem)
                {
                    // Gems are tested before gold. With CostGold 100, CostGem 5, Gold 50 and Gem 3
                    // the gem shop opens; with Gem 10 instead, the coin shop opens.
                    _shopPanel.ShowGem();
                }
                else
                {
                    // not enough gold..  show message about Gold.
                    _shopPanel.ShowCoin();
                }
            }

        }

    }

    private void UpdateState()
    {
        if (BuildingInfo == null) return;
        if (_button == null)
        {
            _button = GetComponent<UIButton>();
        }

        // Check Count has reached MaxCount
        if (_manager.GetCount(BuildingInfo.BuildingName) >= _manager.GetMaxCount(BuildingInfo))
        {
            // At the maximum count the button stays enabled whatever the level, and only the Gem
            // label shows, holding BuyPrice.
            _button.isEnabled = true;
            // Each label is both scaled and activated or deactivated, so a hidden label has zero
            // scale and an inactive object.
            Free.transform.localScale = UnityEngine.Vector3.zero;
            Gem.transform.localScale = UnityEngine.Vector3.one;
            Gold.transform.localScale = UnityEngine.Vector3.zero;
            
            Gem.gameObject.SetActiveRecursively(true);
            Gem.text = BuildingInfo.BuyPrice.ToString();
            Free.gameObject.SetActiveRecursively(false);
            Gold.gameObject.SetActiveRecursively(false);
        }
        else
        {
            // Below the maximum, the button is enabled only from the building's level up. The
            // labels follow which costs are zero: both zero shows Free, one nonzero shows that
            // currency, and both nonzero shows Gem and Gold together.
            _button.isEnabled = _player.Level >= BuildingInfo.Level;
            if (BuildingInfo.CostGold == 0 && BuildingInfo.CostGem == 0)
            {
                Free.transform.localScale = UnityEngine.Vector3.one;
                Gem.transform.localScale = UnityEngine.Vector3.zero;
                Gold.transform.localScale = UnityEngine.Vector3.zero;

                Free.gameObject.SetActiveRecursively(true);
                Gem.gameObject.SetActiveRecursively(false);
                Gold.gameObject.SetActiveRecursively(false);
            }
            else if (BuildingInfo.CostGold == 0 && BuildingInfo.CostGem != 0)
            {
                Free.transform.localScale = UnityEngine.Vector3.zero;
                Gem.transform.localScale = UnityEngine.Vector3.one;
                Gold.transform.localScale = UnityEngine.Vector3.zero;

                Gem.gameObject.SetActiveRecursively(true);
                Gem.text = BuildingInfo.CostGem.ToString();
                Free.gameObject.SetActiveRecursively(false);
                Gold.gameObject.SetActiveRecursively(false);
            }
            else if (BuildingInfo.CostGold != 0 && BuildingInfo.CostGem == 0)
            {
                Free.transform.localScale = UnityEngine.Vector3.zero;
                Gem.transform.localScale = UnityEngine.Vector3.zero;
                Gold.transform.localScale = UnityEngine.Vector3.one;

                Gold.gameObject.SetActiveRecursively(true);
                Gold.text = BuildingInfo.CostGold.ToString();
                Free.gameObject.SetActiveRecursively(false);
                Gem.gameObject.SetActiveRecursively(false);
            }
            else
            {
                Free.transform.localScale = UnityEngine.Vector3.zero;
                Gem.transform.localScale = UnityEngine.Vector3.one;
                Gold.transform.localScale = UnityEngine.Vector3.one;

                Gem.gameObject.SetActiveRecursively(true);
                Gem.text = BuildingInfo.CostGem.ToString();
                Gold.gameObject.SetActiveRecursively(true);
                Gold.text = BuildingInfo.CostGold.ToString();
                Free.gameObject.SetActiveRecursively(false);
            }
        }
    }


    void OnEnable()
    {
        UpdateState();
    }
    protected override void LateUpdate()
    {
        base.LateUpdate();
        UpdateState();
    }

}
