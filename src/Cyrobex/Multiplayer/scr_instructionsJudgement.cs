/*
 * Shows two judgement sprites that follow the player's controllers and then plays an answer
 * animation. Start shrinks both sprites to zero scale. Show bounces them up to full size and sets
 * isActive, and while it is set each Update eases every sprite toward a point beside playerCenter
 * in the horizontal direction of its controller. Correct or Incorrect clears isActive, so the
 * sprites freeze where they are. The chosen sprite then swells and shrinks away after a second,
 * while the other shrinks at once.
 */
using UnityEngine;

namespace Cyrobex.Multiplayer
{
    public class scr_instructionsJudgement : MonoBehaviour
    {
        public GameObject spriteCorrect;
        public GameObject spriteIncorrect;

        public Transform playerCenter;
        public Transform correctController;
        public Transform incorrectController;

        /// <summary>
        /// Cached in Start and moved every active frame by Update, so Start must run before Show
        /// makes Update do work.
        /// </summary>
        Transform correctTransform;
        Transform incorrectTransform;

        bool isActive;
        /// <summary>
        /// Size the chosen sprite grows to in Correct and Incorrect, relative to the full scale of
        /// one that Show sets.
        /// </summary>
        float blowUpScale = 1.65f;
        float tweenTime = 0.25f;

        private void Start()
        {
            correctTransform = spriteCorrect.transform;
            incorrectTransform = spriteIncorrect.transform;

            spriteCorrect.transform.localScale = Vector3.zero;
            spriteIncorrect.transform.localScale = Vector3.zero;
        }

        public void Show()
        {
            isActive = true;

            iTween.ScaleTo(spriteCorrect, iTween.Hash("Scale", Vector3.one, "time", tweenTime, "easeType", iTween.EaseType.easeOutBounce));
            iTween.ScaleTo(spriteIncorrect, iTween.Hash("Scale", Vector3.one, "time", tweenTime, "easeType", iTween.EaseType.easeOutBounce));
        }

        public void Correct()
        {
            isActive = false;

            // The grow tween runs for tweenTime (0.25 s), and the shrink that follows waits 1 s,
            // so the enlarged sprite stays visible for about 0.75 s.
            iTween.ScaleTo(spriteCorrect, iTween.Hash("Scale", Vector3.one * blowUpScale, "time", tweenTime, "easeType", iTween.EaseType.easeOutSine));
            iTween.ScaleTo(spriteCorrect, iTween.Hash("Scale", Vector3.zero, "time", tweenTime, "easeType", iTween.EaseType.easeOutSine, "delay", 1f));
            iTween.ScaleTo(spriteIncorrect, iTween.Hash("Scale", Vector3.zero, "time", tweenTime, "easeType", iTween.EaseType.easeOutSine, "delay", 0f));
        }

        public void Incorrect()
        {
            isActive = false;

            iTween.ScaleTo(spriteIncorrect, iTween.Hash("Scale", Vector3.one * blowUpScale, "time", tweenTime, "easeType", iTween.EaseType.easeOutSine));
            iTween.ScaleTo(spriteCorrect, iTween.Hash("Scale", Vector3.zero, "time", tweenTime, "easeType", iTween.EaseType.easeOutSine, "delay", 0f));
            iTween.ScaleTo(spriteIncorrect, iTween.Hash("Scale", Vector3.zero, "time", tweenTime, "easeType", iTween.EaseType.easeOutSine, "delay", 1f));
        }

        private void Update()
        {
            if(!isActive)
            {
                return;
            }
            
            #region CORRECT
            Vector3 target = correctTransform.position;

            // The controller position takes playerCenter's height, so the direction is horizontal
            // only. If the controller is straight above or below the center, diff is zero and
            // normalized gives zero, so the target becomes the center itself.
            Vector3 diff = new Vector3(correctController.position.x, playerCenter.position.y, correctController.position.z) - playerCenter.position;

            Vector3 dir = diff.normalized;
            Vector3 did = playerCenter.position + dir * 1f;
            // The height is fixed at -0.2 whatever the player's height is.
            did.y = -0.2f;

            // Moves a share of 10 × deltaTime of the remaining distance each frame. At 60 fps that
            // is about a sixth, and Vector3.Lerp clamps the share to 1 when a frame is longer than
            // 0.1 s.
            target = Vector3.Lerp(target, did, 10f * Time.deltaTime);

            correctTransform.position = target;
            correctTransform.LookAt(playerCenter);
            #endregion

            #region INCORRECT
            target = incorrectTransform.position;

            diff = new Vector3(incorrectController.position.x, playerCenter.position.y, incorrectController.position.z) - playerCenter.position;

            dir = diff.normalized;
            did = playerCenter.position + dir * 1f;
            did.y = -0.2f;

            target = Vector3.Lerp(target, did, 10f * Time.deltaTime);

            incorrectTransform.position = target;
            incorrectTransform.LookAt(playerCenter);
            #endregion
        }
    }
}
