/*
 * Tags a UI object with the language it represents.
 */
using UnityEngine;

public class LanguageItem : MonoBehaviour
{
	public CIGEnums.ELanguage language;
}
