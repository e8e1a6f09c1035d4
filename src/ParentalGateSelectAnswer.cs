/*
 * Answer button for ParentalGateControllerUni. Start records its answer: "Close" for the close
 * button, otherwise the text of its first child's TextMeshPro. DoAction passes that answer to the
 * gate's SelectAnswer. If no text is found, the answer stays empty and the gate treats it as
 * wrong.
 */
using UnityEngine;
using TMPro;
 
public class ParentalGateSelectAnswer : BaseSelectedButtonWidget
{
    public GameObject parentalGateController;
    private ParentalGateControllerUni _controller;

    public bool isCloseButton = false;
    
    private string _answer = string.Empty;
    
    #region Inherited from BaseTouchAction
	protected override void DoAction()
	{
		if( _controller != null )
		{
			_controller.SelectAnswer( _answer );
		}
	}
	#endregion // Inherited from BaseTouchAction
	
	private void TouchAction()
	{
		MgAudioHelper.Click();
		DoAction();
	}

	#region Method for Unity
	private void Start()
	{
		if( parentalGateController != null )
	    {
	        _controller = parentalGateController.GetComponent<ParentalGateControllerUni>();
	    }

		if( isCloseButton == true )
		{
			_answer = "Close";
		}
		else
		{
			TextMeshPro tm = null;

			if( gameObject.transform.childCount > 0 )
			{
				tm = gameObject.transform.GetChild( 0 ).GetComponent< TextMeshPro >();
			}			

			if( tm != null )
			{
				_answer = tm.text;
			}
		}
	}
	#endregion // Method for Unity
}
