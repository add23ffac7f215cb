/*
 * When the component starts, it fills the attached Text with the device's language ID, language,
 * region, currency code and symbol, all read from PreciseLocale.
 */
using UnityEngine;
using UnityEngine.UI;

public class PreciseLocaleText : MonoBehaviour {
	
	void Start () {
        GetComponent<Text>().text = string.Format("LANGUAGE ID: {0} \nLANGUAGE: {1} \n REGION: {2} \n CURRENCY CODE: {3} \n CURRENCY SYMBOL: {4}", PreciseLocale.GetLanguageID(), PreciseLocale.GetLanguage(), PreciseLocale.GetRegion(), PreciseLocale.GetCurrencyCode(), PreciseLocale.GetCurrencySymbol() );
        

    }
}
