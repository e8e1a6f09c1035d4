/*
 * Arithmetic parental gate. Awake fills three answer buttons with distinct random numbers from 1
 * to maxValue and picks one of them as the answer. It then writes a sum or difference equal to
 * that answer on the question banner. SelectAnswer compares the chosen button's text, reports
 * success, close or reject through the inherited callbacks, and then destroys the gate. Gesture
 * recognizers stay disabled while the gate is open.
 */
using System.Linq;
using UnityEngine;
using TMPro;

[DisallowMultipleComponent]
public class ParentalGateControllerUni : BaseParentalGateController
{
	public GameObject question;
	public GameObject answers;

	private string _answer;
	private bool _answerDone;
	private int _trueAnswer;

	public int maxValue = 25;

	public void SelectAnswer( string answer )
	{
		// Only the first selection counts.
		if( _answerDone || _isDestroying ) return;
		
		MgAudioHelper.Click();

		_answerDone = true;
		
		if( answer == _answer )
		{
			OnParentalGateSuccess( this );
		}
		else if( answer == "Close" )
		{
			OnParentalGateClose( this );
		}
		else
		{
			OnParentalGateReject( this );
		}
		
		Destroy( gameObject );
	}
	
	#region Method for Unity
	private void Awake()
	{
		Random.InitState( (int)Time.time );

		GlobalSingletonBehaviour<AppState>.instance.uiViewMode |= MageAppUIViewMode.ParentalGateView;

		if( question == null )
		{
			question = gameObject.FindChild( "questionBanner" );
		}
		
		if( answers == null )
		{
			answers = gameObject.FindChild( "buttons" );
		}

		GenerateNums();

		GenerateQuestion();

		TouchKit.enabledGestureRecognizers( false );
	}
	
	private void GenerateNums()
	{
		int i = 0;
		int[] randNums = new int[3];

		// Repeats until three distinct values are found, so maxValue must be at least 3. Unfilled
		// slots hold 0, which never matches a drawn value.
		while ( i < 3 )
		{
			Random.InitState( System.DateTime.Now.Millisecond );

		    int randNum = Random.Range( 1, maxValue + 1 );

		    if (!randNums.Contains(randNum))
		    {
			    randNums[i] = randNum;

				// Button i shows its number in the TextMeshPro of its first child;
				// ParentalGateSelectAnswer later reads that text back as its answer.
				answers.transform.GetChild( i ).GetChild(0).GetComponent< TextMeshPro >().text = randNum.ToString();
			    i++;
		    }
		}

		Random.InitState( System.DateTime.Now.Millisecond );

		_trueAnswer = randNums[ Random.Range(0, 3) ];
		_answer = _trueAnswer.ToString();
	}

	private void GenerateQuestion()
	{
		Random.InitState( System.DateTime.Now.Millisecond );

	    int minuend = 0;
	    int subtrahend = 0;
	    string sign = string.Empty;

	    // Small answers become a subtraction and larger ones an addition. With maxValue 25, an
	    // answer of 7 can give 20-13=? and an answer of 18 can give 5+13=?. Integer Random.Range
	    // excludes its upper bound, which keeps the numbers within range.
	    if (_trueAnswer <= maxValue / 2 )
	    {
	        minuend = Random.Range(_trueAnswer + 1, maxValue + 1);
	        subtrahend = minuend - _trueAnswer;
	        sign = "-";
	    }
	    else
	    {
	        minuend = Random.Range(1, _trueAnswer);
	        subtrahend = _trueAnswer - minuend;
	        sign = "+";
	    }

	    question.GetComponent< TextMeshPro >().text = minuend + sign + subtrahend + "=?";
	}
	
    private void OnDestroy()
	{
		GlobalSingletonBehaviour<AppState>.instance.uiViewMode &= ~MageAppUIViewMode.ParentalGateView;
		TouchKit.enabledGestureRecognizers( true );
    }
	#endregion // Method for Unity
}
