/*
 * A static language choice, read as an int (English 0, Farsi 1), and per-object captions.
 */
using UnityEngine;

public class MultiLanguageCtrl : MonoBehaviour
{
	public enum Languages
	{
		English,
		Farsi
	}

	public static Languages Language;
	// One caption for each language.
	public string[] texts;

	public static int getLanguage()
	{
		return (int)Language;
	}
}
