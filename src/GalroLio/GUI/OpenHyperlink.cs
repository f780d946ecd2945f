using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;

namespace GalroLio.GUI
{

	[RequireComponent(typeof(TMP_Text))]
	public class OpenHyperlink : MonoBehaviour, IPointerClickHandler
	{

		public void OnPointerClick(PointerEventData eventData)
		{
			TMP_Text pTextMeshPro = gameObject.GetComponent<TMP_Text>();

			// A null camera fits a Screen Space Overlay canvas; -1 means no link lies under the
			// pointer.
			int linkIndex = TMP_TextUtilities.FindIntersectingLink(pTextMeshPro, Input.mousePosition, null);
			if (linkIndex != -1) // was a link clicked?
			{
				TMP_LinkInfo linkInfo = pTextMeshPro.textInfo.linkInfo[linkIndex];

				// open the link id as a url, which is the metadata we added in the text field
				Debug.Log("OpenURL: " + linkInfo.GetLinkID());

				// The link ID is used as the URL.
				Application.OpenURL(linkInfo.GetLinkID());
			}
		}
	}
}
