/*
 * A button widget that passes its configured Answer to the ExitFormControllerUni on the assigned
 * ExitFormController object. Start resolves that component, and DoAction does nothing if none was
 * found.
 */
using UnityEngine;

public class ExitFormSelectAnswer : BaseSelectedButtonWidget
{
  public enum ExitFormAnswerType {
    CloseForm,
    ExitGame
  }

  public GameObject ExitFormController;
  private ExitFormControllerUni _controller;
  public ExitFormAnswerType Answer;

  protected override void DoAction()
  {
    if ( _controller != null ) {
      _controller.SelectAnswer( Answer );
    }
  }

  private void TouchAction() 
  {
    MgAudioHelper.Click();
    DoAction();
  }

	private void Start() {
    if (ExitFormController != null) {
      _controller = ExitFormController.GetComponent<ExitFormControllerUni>();
    }
  }
}
