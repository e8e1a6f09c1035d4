using UnityEngine;

namespace MiniGame
{
    /// <summary>
    /// Starts the mini game of the character it sits on: its play buttons and the hint hand at the
    /// scene's start; the player's first touch stops the hint.
    /// </summary>
    public class MiniGameManager : MonoBehaviour
    {
        public int btnNum = 1;

        HandHelper _handHelper;

        void Start()
        {
            GetComponent<CharacterData>().buttonContainer.GetComponent<MiniGameBtn>().CreateBtn(gameObject.name, btnNum);
            _handHelper = GetComponent<HandHelper>();
            _handHelper.InitHand();
        }

        void Update()
        {
            if (_handHelper != null && Input.touchCount > 0)
            {
                _handHelper.StopHand();
                _handHelper = null;
            }
        }
    }
}
