// Stand-in for UnityEngine.UI graphics (Unity UI): Graphic, Image and Text hold their values and draw nothing.
namespace UnityEngine.UI
{
	public abstract class Graphic : EventSystems.UIBehaviour
	{
		public virtual Color color { get; set; } = Color.white;
		public virtual Material material { get; set; }
		public bool raycastTarget { get; set; } = true;
		public RectTransform rectTransform { get { return GetComponent<RectTransform>(); } }
		// As in Unity the fade acts on the renderer's alpha, not on color; nothing here draws it.
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { }
		public virtual void SetNativeSize() { }
	}
	public class Image : Graphic
	{
		float _fillAmount = 1f;
		public Sprite sprite { get; set; }
		public float fillAmount { get { return _fillAmount; } set { _fillAmount = Mathf.Clamp01(value); } }
		public override void SetNativeSize()
		{
			if (sprite != null && rectTransform != null) rectTransform.sizeDelta = sprite.rect.size;
		}
	}
	public class Text : Graphic
	{
		public virtual string text { get; set; } = "";
		public TextAnchor alignment { get; set; }
	}
}
namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
}
