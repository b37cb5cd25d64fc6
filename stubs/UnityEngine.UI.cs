// Stand-in for Unity's UI (UnityEngine.UI) and its pointer events (UnityEngine.EventSystems), and for
// TextMesh Pro (TMPro): plain holders of what the game sets. Only a Graphic draws: its mesh is a quad.
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI {
	public class VertexHelper {
		public int currentVertCount;
		public void Clear() { currentVertCount = 0; }
	}

	/// <summary>A raycast target catches the touches on its object.</summary>
	public class Graphic : MonoBehaviour {
		public Color color = new Color(1, 1, 1);
		public bool raycastTarget = true;
		public virtual void SetMaterialDirty() { }
		public virtual void SetVerticesDirty() { }
		protected virtual void OnPopulateMesh(VertexHelper vh) { vh.currentVertCount = 4; }

		/// <summary>Rebuilds the mesh as the renderer would, and gives its vertex count.</summary>
		public int Rebuild() {
			SetMaterialDirty();
			SetVerticesDirty();
			VertexHelper vh = new VertexHelper();
			OnPopulateMesh(vh);
			return vh.currentVertCount;
		}
	}

	public class Image : Graphic {
		public Sprite sprite;
		public float fillAmount = 1f;
	}

	public class Text : Graphic {
		public string text = "";
	}

	public class Slider : MonoBehaviour {
		public float value;
	}

	public class CanvasScaler : MonoBehaviour {
		public Vector2 referenceResolution = new Vector2(800, 600);
		public float matchWidthOrHeight;
	}
}

namespace UnityEngine.EventSystems {
	public class PointerEventData {
		public Vector2 position;
	}

	public interface IPointerDownHandler {
		void OnPointerDown(PointerEventData eventData);
	}

	public interface IDragHandler {
		void OnDrag(PointerEventData eventData);
	}
}

namespace TMPro {
	public class TextMeshProUGUI : Graphic {
		public string text = "";
		public Material fontSharedMaterial = new Material();
	}

	public static class ShaderUtilities {
		public static int ID_GlowColor = 1;
	}
}
