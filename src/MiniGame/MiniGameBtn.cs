/*
 * Builds and tracks the row of play buttons a player picks from. CreateBtn clones a prefab into a
 * container, gives each clone textures drawn at random and removed from the texture lists, sizes
 * the container, and plays the show animation. SetBtnState lets only one button be active at a
 * time and remembers it in _saveIndex. ResetState returns any one button to its passive look. Both
 * only toggle the btn_play_act and btn_play_pas children.
 */
using System.Collections.Generic;
using FullInspector;
using UnityEngine;

namespace MiniGame
{
    public class MiniGameBtn : BaseBehavior
    {
        public GameObject btnPlay;
        public List<Texture> btnActTxtr = new List<Texture>();
        public List<Texture> btnPasTxtr = new List<Texture>();
        public List<Texture> centerTxtr = new List<Texture>();

        /// <summary>
        /// _instBtns keeps the buttons in creation order, so an index here matches the number
        /// prefixed to each clone's name.
        /// </summary>
        [HideInInspector]
        public List<GameObject> _instBtns = new List<GameObject>();
        [HideInInspector]
        public bool isTouch;

        int _saveIndex;

        public void CreateBtn(string characterName = "", int btnNum = 1)
        {
            float pos = 0f;
            GameObject container = MgUnityExtension.FindChild(this.gameObject, "btn_PlayContainer");

            for (int i = 0; i < btnNum; i++)
            {
                GameObject instBtn = GameObject.Instantiate(btnPlay);
                instBtn.name = i + "_" + instBtn.name;
                instBtn.transform.parent = container.transform;
                instBtn.transform.localScale = new Vector3(0.7f, 0.7f, 1);
                // Buttons sit 180 units apart along local x, starting at 0, with y taken from the
                // clone's own sizeDelta.x.
                instBtn.transform.localPosition = new Vector3(pos, instBtn.GetComponent<RectTransform>().sizeDelta.x);
                pos += 180;

                int randIndex = 0;
                int centerRandIndex = 0;
               
                // The active and passive textures share one random index, so btnPasTxtr must line
                // up with btnActTxtr and be at least as long. Because both lists lose that entry,
                // the pairs stay aligned.
                if (btnActTxtr != null && btnActTxtr.Count != 0)
                {
                    // Int Random.Range excludes the max, so any texture in the list can be picked.
                    randIndex = Random.Range(0, btnActTxtr.Count);
                    SetBtnMaterial(instBtn, "btn_play_act", randIndex, btnActTxtr, false);
                    SetBtnMaterial(instBtn, "btn_play_pas", randIndex, btnPasTxtr, true);
                }
                if (centerTxtr != null && centerTxtr.Count != 0)
                {
                    centerRandIndex = Random.Range(0, centerTxtr.Count);
                    SetBtnMaterial(instBtn, "monkey", centerRandIndex, centerTxtr, true);
                }

                _instBtns.Add(instBtn);
            }

            var rt = container.GetComponent<RectTransform>();
            // The width covers the spread from the first button to the last. For example, three
            // buttons leave pos at 540 and give a width of 360.
            rt.sizeDelta = new Vector2(pos - 180, rt.sizeDelta.y);

            string playerAppearAnim = "MG_ShowBtn";

            // The 19:9 layout gets its own show animation.
            if(MgCommonUtils.GetAspectRatio(Camera.main) == MageAppAspectRatio.Aspect19by9)
            {
                playerAppearAnim = "MG_ShowBtnX";
            }
            else
            {
                playerAppearAnim = "MG_ShowBtn";
            }

            Beldero.Utils.Anim.PlayWithSound(this.gameObject, playerAppearAnim, 1f, false, WrapMode.Default, 1f, null, true);
        }

        /// <summary>
        /// Set State Button active or not active.
        /// When player select button, set the selected button to active true and set the remaining buttons to active false
        /// </summary>
        /// <param name="index">Unique Button index</param>
        /// <param name="isActState">Set true that activated or false that not activated</param>
        public void SetBtnState(int index, bool isActState)
        {
            if (_instBtns == null || _instBtns.Count == 0)
            {
                return;
            }
            if (isActState)
            {
                //Check isActive btn_play_act in array if actived btn_play_act return;
                if (_instBtns.Exists(e => MgUnityExtension.FindChild(e, "btn_play_act").activeSelf) == true)
                {
                    return;
                }
            }

            if (isActState)
            {
                // The chosen button shows its active child, and its index is saved so a later
                // deactivation knows which button to revert.
                MgUnityExtension.FindChild(_instBtns[index], "btn_play_act").SetActive(true);
                MgUnityExtension.FindChild(_instBtns[index], "btn_play_pas").SetActive(false);
                _saveIndex = index;
                isTouch = true;
            }

            if (isActState == false)
            {
                // Deactivation ignores index and reverts the button saved by the last activation.
                MgUnityExtension.FindChild(_instBtns[_saveIndex].gameObject, "btn_play_act").SetActive(isActState);
                MgUnityExtension.FindChild(_instBtns[_saveIndex].gameObject, "btn_play_pas").SetActive(!isActState);
                isTouch = false;
            }
        }

        /// <summary>
        /// Call this func when touch event is outside.
        /// </summary>
        public void ResetState(int index)
        {
            // Unlike SetBtnState(false), this leaves isTouch and _saveIndex as they are.
            MgUnityExtension.FindChild(_instBtns[index].gameObject, "btn_play_act").SetActive(false);
            MgUnityExtension.FindChild(_instBtns[index].gameObject, "btn_play_pas").SetActive(true);
        }

        void SetBtnMaterial(GameObject instBtn, string objName, int index, List<Texture> curArr, bool activeParam = false)
        {
            GameObject g = MgUnityExtension.FindChild(instBtn, objName);
            // Copying the shared material gives this child its own texture without changing the
            // material the other clones share.
            Material mat = new Material(g.GetComponent<MeshRenderer>().sharedMaterial);
            mat.mainTexture = curArr[index];
            g.GetComponent<MeshRenderer>().material = mat;
            // The used texture leaves the list, so later buttons get a different entry, and the
            // inspector-filled list shrinks with each button made.
            curArr.Remove(curArr[index]);
            // Callers pass false for the active child and true for the passive and center
            // children, so a new button starts passive.
            g.SetActive(activeParam);
        }

        protected override void Awake()
        {
            isTouch = false;
            base.Awake();
        }
    }
}
