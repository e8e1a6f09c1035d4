/*
 * Runs a looping tutorial hint. A hand sprite fades in, slides or taps, and fades out, over the
 * character it is attached to and over the buttons of its MiniGameBtn. _handState picks the phase
 * (sliding across the stage, resting on the character, or pressing a button) and _isMove picks its
 * step. Update drives each phase frame by frame, and when one ends it sets the next state and
 * restarts ShowHand, which waits delayTime, places the hand and sets _isMove to 1. InitHand must
 * run first, as it fills the stage size, material and button reference that Update reads; StopHand
 * halts the loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MiniGame
{
    public class HandHelper : MonoBehaviour
    {
        public GameObject hand;
        public float moveSpeed;
        public float delayTime;

        CustomScreen.StageSize _newStage;
        /// <summary>
        /// _isMove is 1 while fading in, -1 while fading out, and 0 while waiting. _index is the
        /// button picked in the current OnButton phase, or -1 until one is picked.
        /// </summary>
        int _isMove, _index =-1;
        float _handAlpha;
        Vector2 _direction = Vector2.zero;
        Material _handMat;
        /// <summary>
        /// _prevHandState records the phase just finished, so a Move phase can tell whether to go
        /// on to the character or to a button next.
        /// </summary>
        HandState _handState, _prevHandState = HandState.none;
        MiniGameBtn _miniGameBtn;
        System.Collections.IEnumerator _workingCor;

        ECategory characterCateg;

        /// <summary>
        /// Init Hand, Call from Manager 
        /// </summary>
        public void InitHand()
        {
            // Stopping first lets InitHand be called again without two loops running at once.
            StopAllCoroutines();
            _newStage.CalcStageSize();
            characterCateg = this.gameObject.GetComponent<CharacterData>().category;
            _handAlpha = hand.GetComponent<Renderer>().material.color.a;
            // Reading .material gives this renderer its own material instance, so alpha changes
            // don't reach other objects that share the asset.
            _handMat = hand.GetComponent<Renderer>().material;
            // Jumping characters start on the character and then alternate with a button; other
            // characters start with the slide.
            if (characterCateg == ECategory.JUMPING)
            {
                _handState = HandState.OnPers;
            }
            else
            {
                _handState = HandState.Move;
            }            
            _miniGameBtn = this.gameObject.GetComponent<CharacterData>().buttonContainer.gameObject.GetComponent<MiniGameBtn>();
            _workingCor = ShowHand();
            StartCoroutine(_workingCor);
        }

        /// <summary>
        /// Call this func when player select character and start mini game
        /// </summary>
        public void StopHand()
        {
            StopAllCoroutines();
            // A simulated press waiting for its reset is undone here, as its reset was just stopped.
            if (_handState == HandState.OnButton && _isMove == 0 && _index != -1)
            {
                _miniGameBtn.ResetState(_index);
            }
            if (_handAlpha != 0)
            {
                _handMat.color = new Color(_handMat.color.r, _handMat.color.g, _handMat.color.b, _handAlpha = 0);
            }
            _isMove = 0;
            _handState = HandState.none;
            // Each stop adds 0.3 seconds to the wait before the next ShowHand, so a later InitHand
            // starts the hint later.
            delayTime += 0.3f;
        }

        /// <summary>
        /// Show Hand after set Delay time
        /// </summary>
        /// <returns></returns>
        System.Collections.IEnumerator ShowHand()
        {
            yield return new WaitForSeconds(delayTime);
            // A character nearer the right-top corner gets the hand on its left edge, and Update
            // then slides it left. Nearer the left-bottom corner, the hand starts on the right
            // edge and slides right. Either way the hand heads toward the farther border.
            float leftDistance = Vector2.Distance(this.gameObject.transform.position, _newStage.LeftBottomBorder);
            float rightDistance = Vector2.Distance(this.gameObject.transform.position, _newStage.RightTopBorder);

            if (_handState == HandState.Move)
            {
                float newPosX = 0;
                if (leftDistance >= rightDistance)
                {
                    newPosX = this.gameObject.transform.position.x - CustomScreen.GetBounds(this.gameObject.transform).size.x / 2;                    
                }
                else if (leftDistance < rightDistance)
                {
                    newPosX = this.gameObject.transform.position.x + CustomScreen.GetBounds(this.gameObject.transform).size.x / 2;
                }
                // Half the merged renderer width puts the hand on the character's edge. For
                // example, a character at x 0 that is 200 wide gets the hand at x -100 or 100.
                hand.transform.position = new Vector3(newPosX, this.gameObject.transform.position.y, -1100);
            }
            else
            {
                hand.transform.position = new Vector3(this.gameObject.transform.position.x, this.gameObject.transform.position.y, -1100);
            }
            // _isMove 1 starts the fade-in in Update, and resetting _index makes the next OnButton
            // phase pick a new button.
            _isMove = 1;
            _index = -1;
        }

        void Update()
        {
            if (_handState == HandState.Move)
            {
                float leftDistance = Vector2.Distance(this.gameObject.transform.position, _newStage.LeftBottomBorder);
                float rightDistance = Vector2.Distance(this.gameObject.transform.position, _newStage.RightTopBorder);

                if (_isMove == 1)
                {
                    // Alpha rises by 0.05 a frame, about 20 frames from 0 to 1, while the hand is
                    // already sliding. At 1 it switches to fading out.
                    _handMat.color = new Color(_handMat.color.r, _handMat.color.g, _handMat.color.b, _handAlpha += 0.05f);
                    if (_handAlpha >= 1)
                    {
                        _isMove = -1;
                    }
                }

                // Sliding goes on while fading in or out, in the direction ShowHand chose from the
                // same distance test.
                if (_isMove != 0)
                {
                    if (leftDistance >= rightDistance)
                    {
                        hand.transform.Translate(Vector3.left * Time.deltaTime * moveSpeed);
                    }
                    else if (leftDistance < rightDistance)
                    {
                        hand.transform.Translate(Vector3.right * Time.deltaTime * moveSpeed);
                    }
                }
                
                if (_isMove == -1)
                {
                    // The fade-out is slower, 0.02 a frame or 50 frames from 1 to 0, so the hand
                    // stays visible over most of the slide.
                    _handMat.color = new Color(_handMat.color.r, _handMat.color.g, _handMat.color.b, _handAlpha -= 0.02f);
                }

                // The slide ends once the hand is within 150 units of either border, and the hand
                // is hidden at once whatever its alpha.
                if ((hand.transform.position.x >= _newStage.RightTopBorder.x - 150) || (hand.transform.position.x <= _newStage.LeftBottomBorder.x + 150))
                {
                    _isMove = 0;
                    _handMat.color = new Color(_handMat.color.r, _handMat.color.g, _handMat.color.b, _handAlpha = 0);
                    // After a character phase the slide leads to a button, otherwise to the
                    // character. So a non-jumping loop runs slide, character, slide, button,
                    // slide, character, and so on.
                    if (_prevHandState == HandState.OnPers)
                    {
                        _handState = HandState.OnButton;
                        _prevHandState = HandState.Move;
                        _workingCor = ShowHand();
                        StartCoroutine(_workingCor);
                    }
                    else
                    {
                        _handState = HandState.OnPers;
                        _prevHandState = HandState.Move;
                        _workingCor = ShowHand();
                        StartCoroutine(_workingCor);
                    }
                }
            }
            else if (_handState == HandState.OnButton)
            {
                if (_isMove == 1)
                {
                    // The button is drawn once per phase, since _index returns to -1 only in
                    // ShowHand. The int overload of Random.Range excludes the maximum, so any
                    // created button can be picked, and the list must not be empty.
                    if (_index == -1)
                    {
                        _index = Random.Range(0, _miniGameBtn._instBtns.Count);
                        hand.transform.position = new Vector3(_miniGameBtn._instBtns[_index].transform.position.x, _miniGameBtn._instBtns[_index].transform.position.y, -2424);
                    }
                    _handMat.color = new Color(_handMat.color.r, _handMat.color.g, _handMat.color.b, _handAlpha += 0.05f);
                    if (_handAlpha >= 1)
                    {
                        // Setting _isMove to 0 keeps this branch from pressing again during the
                        // 1.1-second wait. The callback then releases the button and starts the
                        // fade-out.
                        _isMove = 0;
                        // Invoke calls the Touch method on the button's widget by name, with no
                        // delay.
                        _miniGameBtn._instBtns[_index].GetComponent<ButtonWidgetMG>().Invoke("Touch", 0f);
                        StartCoroutine(MgCoroutineHelper.WaitThenCallback(1.1f, () => {
                            _miniGameBtn.ResetState(_index);
                            _isMove = -1;
                        }));
                    }
                }
                else if (_isMove == -1)
                {
                    _handMat.color = new Color(_handMat.color.r, _handMat.color.g, _handMat.color.b, _handAlpha -= 0.05f);
                    if (_handAlpha <= 0)
                    {
                        _isMove = 0;
                        // Jumping characters go straight back to the character; other characters
                        // slide first.
                        if (characterCateg == ECategory.JUMPING)
                        {
                            _handState = HandState.OnPers;
                        }
                        else
                        {
                            _handState = HandState.Move;
                        }                        
                        Debug.Log("isMove == -1");
                        _prevHandState = HandState.OnButton;
                        _workingCor = ShowHand();
                        StartCoroutine(_workingCor);
                    }
                }
            }
            else if (_handState == HandState.OnPers)
            {
                    // Here the hand rests on the character: it fades in, holds at full alpha for
                    // 1.1 seconds, then fades out.
                    if (_isMove == 1)
                    {
                        _handMat.color = new Color(_handMat.color.r, _handMat.color.g, _handMat.color.b, _handAlpha += 0.05f);
                        if (_handAlpha >= 1)
                        {
                            _isMove = 0;
                            StartCoroutine(MgCoroutineHelper.WaitThenCallback(1.1f, () =>
                            {
                                _isMove = -1;
                            }));
                        }
                    }
                    else if (_isMove == -1)
                    {
                        _handMat.color = new Color(_handMat.color.r, _handMat.color.g, _handMat.color.b, _handAlpha -= 0.05f);
                        if (_handAlpha <= 0)
                        {
                            _isMove = 0;                            
                            // Jumping characters alternate between character and button with no
                            // slide in between, so their loop runs character, button, character,
                            // and so on.
                            if (characterCateg == ECategory.JUMPING)
                            {
                                _handState = HandState.OnButton;
                            }
                            else
                            {
                                _handState = HandState.Move;
                            }
                            _prevHandState = HandState.OnPers;
                            _workingCor = ShowHand();
                            StartCoroutine(_workingCor);
                        }
                    }
                }
            }
        }
}
