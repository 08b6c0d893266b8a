/*
 * Shows one selectable SMS provider as a toggle labelled with the provider name, first letter
 * capitalised. When the toggle turns on, the unchanged provider string goes to the callback. Init
 * puts the toggle in the ToggleGroup of its parent.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ItemSmsProviderView : MonoBehaviour
{
    [SerializeField]
    private Text txtProvider;
    [SerializeField]
    private Toggle toggleItem;

    [HideInInspector]
    public string Provider = string.Empty;
    private BaseCallBack.onCallBackString itemOnClick;
    #region PUBLIC METHOD
    public void Init(string _provider, BaseCallBack.onCallBackString _onClick)
    {
        Provider = _provider;

        // _provider must not be empty, since its first character is indexed. Replace changes every
        // occurrence of that character, so "abca" is shown as "AbcA".
        string firstLetter = _provider[0].ToString();
        firstLetter = firstLetter.ToUpper();
        _provider = _provider.Replace(_provider[0].ToString(), firstLetter);
        txtProvider.text = _provider;

        itemOnClick = _onClick;

        toggleItem.onValueChanged.AddListener(ToggleOnChange);
        toggleItem.group = transform.parent.GetComponent<ToggleGroup>();
    }
    #endregion
    #region PRIVATE METHOD
    private void ToggleOnChange(bool _enable)
    {
        if (_enable)
        {
            itemOnClick(this.Provider);
        }
    }
    #endregion

    public bool EnableToggle
    {
        get
        {
            return toggleItem.isOn;
        }
        set
        {
            toggleItem.isOn = value;
        }
    }
}
