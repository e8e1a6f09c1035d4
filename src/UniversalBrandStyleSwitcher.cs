/*
 * Adjusts a dialog's look to the project brand at Start. Body, close button and stroke fall back
 * to children named "body", "closeButton" and "bodyStroke" when they are not assigned. Additional
 * has no fallback and must be set for the BINI, WOOOW and MAGE cases. Brands without a case are
 * left unchanged.
 */
using UnityEngine;
using Bini.Utils;

public class UniversalBrandStyleSwitcher : MonoBehaviour
{
	public Transform Body;
	public Transform CloseButton;
	public Transform BodyStroke;
	public Transform Additional;
	
	public Transform NoButton;

	private void Start()
	{
		SetStyle(PrjSettings.instance.brand);
	}

	private void SetStyle(MageAppBrand _brand)
	{
		var _bodyObj = Body ?? transform.Find("body");
		var _closeBtnObj = CloseButton ?? transform.Find("closeButton");
		var _bodyStrokeObj = BodyStroke ?? transform.Find("bodyStroke");
		RoundRectMesh _roundMesh = null;

		switch (_brand)
		{
			case MageAppBrand.BINI:
				
				_bodyStrokeObj.gameObject.SetActive(true);

				// Child indices of Additional are fixed: BINI hides child 0 and shows children 1
				// and 2, while WOOOW and MAGE show child 3.
				Additional.GetChild(0).gameObject.SetActive(false);
				Additional.GetChild(1).gameObject.SetActive(true);
				if (Additional.childCount > 2)
					Additional.GetChild(2).gameObject.SetActive(true);

				_roundMesh = _bodyObj.GetComponent<RoundRectMesh>();
				_roundMesh.roundRect.borderRadius = 110f;
				_roundMesh.roundRect.borderSize = 0f;
				_roundMesh.roundRect.shadowPosition = new Vector2(0f, 0f);
				// Shrinks the body by 50 on each axis; for example, 600x400 becomes 550x350.
				_roundMesh.size = new Vector2(_roundMesh.size.x - 50f, _roundMesh.size.y - 50f);

				_roundMesh = _closeBtnObj.GetComponent<RoundRectMesh>();
				_roundMesh.roundRect.gradientColor0 = new Color(0.99f, 0.37f, 0f);
				_roundMesh.roundRect.gradientColor1 = new Color(0.86f, 0.21f, 0f);
				
				// Hides the close button's child 0 and shows its child 1.
				_closeBtnObj.GetChild(0).gameObject.SetActive(false);
				_closeBtnObj.GetChild(1).gameObject.SetActive(true);
				
				if (NoButton != null)
				{
					_roundMesh = NoButton.GetComponent<RoundRectMesh>();
					_roundMesh.roundRect.gradientColor0 = new Color(0.99f, 0.37f, 0f);
					_roundMesh.roundRect.gradientColor1 = new Color(0.86f, 0.21f, 0f);
					_roundMesh.roundRect.borderColor = new Color(0.98f, 0f, 0f);

					Renderer textRenderer = NoButton.GetChild(0).GetComponent<Renderer>();
					// Sets the label's underlay color to match the new border color.
					textRenderer.material.SetColor("_UnderlayColor", new Color(0.98f, 0f, 0f));
				}

				break;
			case MageAppBrand.WOOOW:
			case MageAppBrand.MAGE:
				if (Additional.childCount > 3)
					Additional.GetChild(3).gameObject.SetActive(true);
				break;
		}
		 
	}
}
