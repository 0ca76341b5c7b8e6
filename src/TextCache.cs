/*
 * Fills its Text with a fixed prefix plus the localization XML text, then deactivates its object
 * half a second later.
 */
using UnityEngine;

public class TextCache : MonoBehaviour
{
	private string prefix = "1234567890-=qwertyuiop[]asdfghjkl;#zxcvbnm,./¬!£$%^&*()_+QWERTYUIOP{}ASDFGHJKL:@~|ZXCVBNM<>?";
	private UnityEngine.UI.Text textCache;
	
	void Start()
	{
		textCache = GetComponent<UnityEngine.UI.Text>();
		textCache.text = prefix + Localization.Instance.getXMLText ();
		
		Invoke ("Hide", 0.5f);
	}
	
	void Hide()
	{
		gameObject.SetActive(false);
	}
}
