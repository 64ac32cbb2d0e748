/*
 * Shakes the checkpoint matching the player's current book and chapter, marking where the reader
 * is. On enable, if a PlayerManager exists and the chapter and book match, an endless coroutine
 * alternates a random idle pause with a burst of random offsets and tilts. Otherwise the offset
 * and rotation are reset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Player;
namespace Evmerex.CheckPointSystem
{
    public class CheckpointShake : MonoBehaviour
    {
        private RectTransform rect;
        [SerializeField]
        private int chapterId;
        [SerializeField]
        private string bookName;

        [SerializeField]
        private float shakeSize = 2;
        [SerializeField]
        private float shakeTimeMin = 0.5f;
        [SerializeField]
        private float shakeTimeMax = 0.9f;
        [SerializeField]
        private float idleTimeMin = 1;
        [SerializeField]
        private float idleTimeMax = 2;
        [SerializeField]
        private float shakeInterval = 0.06f;
        [SerializeField]
        private float angleShakeSize = 5;
        private WaitForSeconds waitForShake;
        public int ChapterId
        {
            get
            {
                return chapterId;
            }

            set
            {
                chapterId = value;
            }
        }

        public string BookName
        {
            get
            {
                return bookName;
            }

            set
            {
                bookName = value;
            }
        }
        private void OnEnable()
        {
            // Without a PlayerManager nothing runs, not even the reset.
            if (PlayerManager.instance != null)
            {
                if (rect == null)
                {
                    rect = GetComponent<RectTransform>();
                }
                if (PlayerManager.instance.readingProgress.chapterId == ChapterId && PlayerManager.instance.readingProgress.bookName == BookName)
                {
                    // The step wait is built once per enable because shakeInterval is fixed.
                    waitForShake = new WaitForSeconds(shakeInterval);
                    StartCoroutine(Shake());
                }
                else
                {
                    Reset();
                }
            }
        }
        private void Reset()
        {
            rect.anchoredPosition = Vector2.zero;
            transform.localRotation = Quaternion.Euler(1, 1, 1);
        }
        private IEnumerator Shake()
        {
            float timer = 0;
            while (true)
            {
                // A new wait is created each idle because its length is random within
                // idleTimeMin..idleTimeMax.
                yield return new WaitForSeconds(Random.Range(idleTimeMin, idleTimeMax));
                float curShakeTime = Random.Range(shakeTimeMin, shakeTimeMax);
                // Burst length counts steps, not real time. For example, a burst of 0.6 at 0.06
                // per step gives about 10 jitter steps.
                while (timer < curShakeTime)
                {
                    rect.anchoredPosition = Random.insideUnitCircle * shakeSize;
                    transform.localRotation = (Quaternion.Euler(1, 1, Random.Range(-angleShakeSize, angleShakeSize)));
                    timer += shakeInterval;
                    yield return waitForShake;
                }
                // Resetting the timer lets the next burst start from zero.
                timer = 0;
            }
        }
    }
}
