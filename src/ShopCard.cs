/*
 * Drives one article card in the shop menu. SetValue stores the article type, icon and
 * availability, points the title and description at translation keys, then refreshes price and
 * button; UpdateValue repeats only that refresh. The refresh reads levels, prices, stock counts
 * and owned flags from GamePlayVariables, store price strings from PurchaseManager, and the
 * rewarded-video cap from the ads agent, then shows exactly one button state object.
 * OnClickBuyButton hands the purchase to MenuShop only while a buyable state is showing, and it
 * relies on the animator that Awake caches.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;


public class ShopCard : MonoBehaviour
{
    [HideInInspector]
    public Animator buttonAnimator;
    [HideInInspector]
    public Button button;

    [SerializeField]
    Image _icon;
    [SerializeField]
    GameObject _SelectedBack;
    [SerializeField]
    TranslationByKey _titleTranslate;
    [SerializeField]
    TranslationByKey _DescriptionTranslate;
    [SerializeField]
    Text _priceTxt;
    [SerializeField]
    Text _purchasePriceTxt;
    [SerializeField]
    Text _hardPriceTxt;
    [SerializeField]
    Text _earnCoinTxt;
    [SerializeField]
    Text _stockTxt;

    [SerializeField]
    List<Image> _lvlGages;

    [SerializeField]
    GameObject _buttonAvailable;
    [SerializeField]
    GameObject _comingSoonObj;
    [SerializeField]
    GameObject _completeObj;
    [SerializeField]
    GameObject _purchaseObj;
    [SerializeField]
    GameObject _freeObj;
    [SerializeField]
    GameObject _hardCurrencyObj;
    [SerializeField]
    GameObject _notConnectedObj;
    [SerializeField]
    GameObject _unavailableObj;

    /// <summary>
    /// Chooses every branch in SetPriceAndButton; only SetValue sets it, so calling UpdateValue
    /// first uses the enum's default value.
    /// </summary>
    MenuShop.ShopArticleType _type;
    Sprite _iconSprite;

    /// <summary>
    /// Only the three upgrade types change these; for the other types, _lvl keeps its previous
    /// value, starting at 0, and _price keeps its previous value when a case assigns nothing.
    /// </summary>
    int _lvl = 0;
    int _price = 0;

    /// <summary>
    /// Only reached by types that fall through to the last branches of the button chain, where
    /// false shows the coming-soon object.
    /// </summary>
    bool _available = true;

    private void Awake()
    {
        // The Button must sit on this same object, and its Animator must sit on the Button's
        // object.
        this.button = GetComponent<Button>();
        this.buttonAnimator = this.button.GetComponent<Animator>();
    }

    public void SetValue(MenuShop.ShopArticleType type, string title, string description, Sprite icon, bool available)
    {
        this._type = type;

        this._iconSprite = icon;

        this._icon.sprite = icon;

        // The key is set first so that ReloadString fetches the text for the new key right away.
        this._titleTranslate.key = title;
        this._titleTranslate.ReloadString();

        this._DescriptionTranslate.key = description;
        this._DescriptionTranslate.ReloadString();

        this._available = available;

        // update price and button
        SetPriceAndButton();

        // update rewarded video earn coin
        _earnCoinTxt.text = "+ " + GamePlayVariables.Instance.rewardedVideoEarnCoin;
    }



    public void UpdateValue()
    {
        SetPriceAndButton();
    }



    void SetPriceAndButton()
    {
        // Get the price and the lvl
        switch (_type)
        {
            case MenuShop.ShopArticleType.TntUpgrade:
                _lvl = GamePlayVariables.Instance.TntLvl;
                // The guard keeps the level a valid index: with four prices, levels 0 to 3 read a
                // price, while level 4 skips it and leaves _price unchanged.
                if(_lvl <= GamePlayVariables.Instance.tntUpgradePrices.Count - 1)
                {
                    _price = GamePlayVariables.Instance.tntUpgradePrices[_lvl];
                }
                break;

            case MenuShop.ShopArticleType.TripleUpgrade:
                _lvl = GamePlayVariables.Instance.MultipleLvl;
                if (_lvl <= GamePlayVariables.Instance.tripleUpgradePrices.Count - 1)
                {
                    _price = GamePlayVariables.Instance.tripleUpgradePrices[_lvl];
                }
                break;

            case MenuShop.ShopArticleType.GuideUprade:
                _lvl = GamePlayVariables.Instance.GuideLvl;
                if (_lvl <= GamePlayVariables.Instance.guideUpgradePrices.Count - 1)
                {
                    _price = GamePlayVariables.Instance.guideUpgradePrices[_lvl];
                }
                break;

            // Hook and Boots have a flat price with no level.
            case MenuShop.ShopArticleType.Hook:
                _price = GamePlayVariables.Instance.hookPrice;
                break;

            case MenuShop.ShopArticleType.Boots:
                _price = GamePlayVariables.Instance.bootsPrice;
                break;

            case MenuShop.ShopArticleType.RewardedVideo:
                _price = 0;
                break;
        }

        // Get the price if it's available
        if (_type == MenuShop.ShopArticleType.CoinDoubler)
        {
            _hardPriceTxt.text = PurchaseManager.Instance.GetDoubleCoinPrice();
        }
        else if (_type == MenuShop.ShopArticleType.AdsRemover)
        {
            _hardPriceTxt.text = PurchaseManager.Instance.GetNoAdsPrice();
        }
        else if(_type == MenuShop.ShopArticleType.BronzePack)
        {
            _hardPriceTxt.text = PurchaseManager.Instance.GetBronzePackPrice();
        }
        else if (_type == MenuShop.ShopArticleType.SilverPack)
        {
            _hardPriceTxt.text = PurchaseManager.Instance.GetSilverPackPrice();
        }
        else if (_type == MenuShop.ShopArticleType.GoldPack)
        {
            _hardPriceTxt.text = PurchaseManager.Instance.GetGoldPackPrice();
        }
        else
        {
            // Both numeric price labels show the same value.
            _priceTxt.text = _price.ToString();
            _purchasePriceTxt.text = _price.ToString();
        }

        // show the gages according to the type
        if (_type == MenuShop.ShopArticleType.Hook || _type == MenuShop.ShopArticleType.Boots)
        {
            // The parent of the first gauge is the gauge row, so the list needs at least one entry
            // on every branch; stock items hide the row.
            _lvlGages[0].transform.parent.gameObject.SetActive(false);
            _stockTxt.gameObject.SetActive(true);
            // The text becomes the localized "InStock" value plus " : " and the count, for example
            // " : 3" after that value.
            _stockTxt.text = LanguageManager.Instance.GetTextValue("InStock");
            if (_type == MenuShop.ShopArticleType.Hook)
            {
                _stockTxt.text += " : " + GamePlayVariables.Instance.HookCount;
            }
            else if (_type == MenuShop.ShopArticleType.Boots)
            {
                _stockTxt.text += " : " + GamePlayVariables.Instance.BootsCount;
            }
        }
        else if (_type == MenuShop.ShopArticleType.RewardedVideo ||
            _type == MenuShop.ShopArticleType.CoinDoubler ||
            _type == MenuShop.ShopArticleType.AdsRemover ||
            _type == MenuShop.ShopArticleType.BronzePack ||
            _type == MenuShop.ShopArticleType.SilverPack ||
            _type == MenuShop.ShopArticleType.GoldPack)
        {
            _lvlGages[0].transform.parent.gameObject.SetActive(false);
            _stockTxt.gameObject.SetActive(false);
        }
        else
        {
            _lvlGages[0].transform.parent.gameObject.SetActive(true);
            _stockTxt.gameObject.SetActive(false);

            // Gauges below the level become opaque and the rest are dimmed to 0.4 alpha; at level
            // 2 with four gauges, indices 0 and 1 are opaque and 2 and 3 are dimmed.
            for (int i = 0; i < _lvlGages.Count; i++)
            {
                if (i <= _lvl - 1)
                {
                    _lvlGages[i].color = new Color(_lvlGages[i].color.r, _lvlGages[i].color.g, _lvlGages[i].color.b, 1);
                }
                else
                {
                    _lvlGages[i].color = new Color(_lvlGages[i].color.r, _lvlGages[i].color.g, _lvlGages[i].color.b, 0.4f);
                }
            }
        }

        // set the button according to : availability, lvl, price currency, not connected
        _freeObj.SetActive(false);
        // All state objects are hidden first, so after the chain below exactly one is visible.
        _hardCurrencyObj.SetActive(false);
        _buttonAvailable.SetActive(false);
        _comingSoonObj.SetActive(false);
        _completeObj.SetActive(false);
        _notConnectedObj.SetActive(false);
        _purchaseObj.SetActive(false);
        _unavailableObj.SetActive(false);

        if (_type == MenuShop.ShopArticleType.Hook || _type == MenuShop.ShopArticleType.Boots)
        {
            _purchaseObj.SetActive(true);
        }
        else if(_type == MenuShop.ShopArticleType.CoinDoubler)
        {
            // An owned one-time purchase shows complete before the price string is even checked.
            if (GamePlayVariables.Instance.CoinDoublerActive)
            {
                _completeObj.SetActive(true);
            }
            else if(_hardPriceTxt.text == string.Empty)
            {
                _notConnectedObj.SetActive(true);
            }
            else
            {
                _hardCurrencyObj.SetActive(true);
            }
        }
        else if(_type == MenuShop.ShopArticleType.AdsRemover)
        {
            if (GamePlayVariables.Instance.NoAdsActive)
            {
                _completeObj.SetActive(true);
            }
            else if(_hardPriceTxt.text == string.Empty)
            {
                _notConnectedObj.SetActive(true);
            }
            else
            {
                _hardCurrencyObj.SetActive(true);
            }
        }
        else if (_type == MenuShop.ShopArticleType.BronzePack || _type == MenuShop.ShopArticleType.SilverPack || _type == MenuShop.ShopArticleType.GoldPack)
        {
            if(_hardPriceTxt.text == string.Empty)
            {
                _notConnectedObj.SetActive(true);
            }
            else
            {
                _hardCurrencyObj.SetActive(true);
            }
        }
        else if(_type == MenuShop.ShopArticleType.RewardedVideo)
        {
            // When the "Item_Store" placement is capped, the unavailable object replaces the free
            // button.
            if (AdsManagement.IronSourceAgent.singleton.isRewardedVideoPlacementCapped("Item_Store"))
            {
                _unavailableObj.SetActive(true);
            }
            else
            {
                _freeObj.SetActive(true);
            }
        }
        else if(!_available)
        {
            // Availability is checked before level, so an unavailable upgrade shows coming soon
            // even at a high level.
            _comingSoonObj.SetActive(true);
        }
        else if (_lvl >= 4)
        {
            // Level 4 or above counts as fully upgraded.
            _completeObj.SetActive(true);
        }
        else
        {
            _buttonAvailable.SetActive(true);
        }
    }



    public void OnClickBuyButton()
    {
        // The flag is set on every click, including clicks that buy nothing.
        MenuShop.first_flag = true;
        // activeInHierarchy also needs the card's parents to be active, so a hidden card never
        // buys.
        if (_buttonAvailable.activeInHierarchy ||
            _purchaseObj.activeInHierarchy ||
            _freeObj.activeInHierarchy ||
            _hardCurrencyObj.activeInHierarchy)
        {
            buttonAnimator.SetTrigger("Click");
            // For types whose case sets no price, the value passed is whatever _price last held,
            // initially 0.
            MenuShop.Instance.TryBuy(_type, _price, _iconSprite);
        }
    }
}
