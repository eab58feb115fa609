/*
 * Shows the overall progress percentage as a radial fill and a text label, easing from the last
 * shown value to the new total. The value is refreshed whenever the object is enabled, the
 * language changes, or a user state response arrives, which waits one second. Every refresh reads
 * TotalProgress and starts a coroutine, which replaces any animation already running.
 */
using System.Collections;
using Fenlera;
using UnityEngine;
using UnityEngine.UI;

namespace Syreza
{
    public class ProgressPieChart : ReadStateRequestListener
    {
        public Image fillImage;
        public Text infoText;
        public float animationDuration = 1;

        private float currentValue;
        private bool animating;

        protected override void Start()
        {
            base.Start();

            // This subscription is removed in OnDestroy.
            Singleton<MasterCommanderBase>.Instance.Localization.LocalizationChanged += OnLocalizationChanged;
        }

        private void OnDestroy()
        {
            // The check stops teardown from reaching the singleton after it is gone.
            if (Singleton<MasterCommanderBase>.IsAlive())
            {
                Singleton<MasterCommanderBase>.Instance.Localization.LocalizationChanged -= OnLocalizationChanged;
            }
        }

        private void OnLocalizationChanged(Language language)
        {
            SetPieValues();
        }

        private void OnEnable()
        {
            SetPieValues();
        }

        private void OnDisable()
        {
            StopCoroutine("AnimateToValue");
        }

        private void SetPieValues(float delay = 0)
        {
            SetValue(Singleton<MasterCommanderBase>.Instance.ProgressManagerMain.TotalProgress, true, delay);
        }

        private void SetValue(float value, bool animated, float delay = 0)
        {
            if (animated)
            {
                if (gameObject.IsActivated())
                {
                    // StartCoroutine fails on an inactive object, so animated updates are skipped
                    // while hidden; OnEnable catches up. A running animation gives way to the new one.
                    StopAllCoroutines();
                    StartCoroutine(AnimateToValue(value, delay));
                }
            }
            else
            {
                UpdateChartWithCurrentValue(value);
            }
        }

        private IEnumerator AnimateToValue(float targetValue, float delay = 0)
        {
            if (delay > 0)
            {
                yield return new WaitForSeconds(delay);
            }

            animating = true;

            // The curve runs from the last finished value to the target, so with currentValue 20,
            // target 80 and a duration of 1, it shows 50 at half a second.
            var animationCurve = AnimationCurve.EaseInOut(0, currentValue, animationDuration, targetValue);
            var time = 0.0f;

            while (time < animationDuration)
            {
                // The final step can overshoot the duration; Evaluate holds the last key there, so
                // the value never passes the target.
                time += Time.deltaTime;

                var value = animationCurve.Evaluate(time);

                UpdateChartWithCurrentValue(value);
                
                yield return null;
            }

            // currentValue changes only here, so a replaced animation starts its curve from the
            // last completed value, not from what was on screen.
            currentValue = targetValue;

            UpdateChartWithCurrentValue(currentValue);

            animating = false;
        }

        private void UpdateChartWithCurrentValue(float value)
        {
            SetTextValue(value);
            SetFillValue(value);
        }

        private void SetTextValue(float value)
        {
            // The format rounds to a whole number, so 42.6 shows as "43%".
            infoText.text = string.Format("{0:0}%", value);
        }

        private void SetFillValue(float value)
        {
            // Values are percentages from 0 to 100, and fillAmount runs from 0 to 1, so 75 becomes
            // 0.75.
            fillImage.fillAmount = value * 0.01f;
        }

        protected override void OnResponse(UserStateResponse response)
        {
            SetPieValues(1);
        }
    }
}
