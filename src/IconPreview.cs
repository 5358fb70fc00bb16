/*
 * Builds one child UI object with an Image for each sprite in icons at Awake, naming them icon0,
 * icon1 and so on.
 */
using UnityEngine;
using UnityEngine.UI;

public class IconPreview : MonoBehaviour
{
	 public Sprite[] icons; 
	 private GameObject icon;

	 private void Awake ()
	 {
		  for (int i = 0; i < icons.Length; i++) {
				icon = new GameObject ("icon" + i);
				icon.transform.SetParent (gameObject.transform);
				icon.AddComponent<RectTransform> ();
				icon.AddComponent<Image> ();
				icon.GetComponent<Image> ().sprite = icons [i];
		  }
	 }

	 void Update ()
	 {

	 }
}
