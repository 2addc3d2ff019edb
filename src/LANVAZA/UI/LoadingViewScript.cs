/*
 * Runs the loading screen. Awake caches the progress bar, percent label and tip text, so it must
 * run before the other methods. OnEnable resets the bar and picks a random help tip. StartLoading
 * runs the coroutine carried in the message on the view, and UpdateLoadingProgress shows the
 * fraction in the message as bar value and percent.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using GameFramework;

namespace LANVAZA.UI
{
    public class LoadingViewScript
    {
        private CustomView loadingView = null;

        private Slider progressBar = null;
        private Text percentNum = null;

        private Text tipText = null;

        public void Awake(CustomView view)
        {
            loadingView = view;

            progressBar = view.transform.Find("Bottom/ProgressBar").GetComponent<Slider>();
            percentNum = view.transform.Find("Bottom/ProgressBar/PercentBg/percent").GetComponent<Text>();
            tipText = view.transform.Find("Center/TipBg/content").GetComponent<Text>();
        }

        public void OnEnable(CustomView view)
        {
            progressBar.value = 0;

            // Random.Range with int arguments excludes the upper bound, giving an index from 0 to
            // Length-1.
            int id = UnityEngine.Random.Range(0, ConfigData.Instance.lanvaza_helptips.Length);
            tipText.text = ConfigData.Instance.lanvaza_helptips[id].helptip_content;
        }

        public void StartLoading(CustomView view, IMessage message)
        {
            loadingView.StartCoroutine((IEnumerator)message.Body);
        }

        public void UpdateLoadingProgress(CustomView view, IMessage message)
        {
            progressBar.value = (float)message.Body;

            // The cast truncates and the next line caps the result at 100. For example, 0.456
            // shows 45% and 1.2 shows 100%.
            int percentInt = (int)((float)message.Body * 100);
            percentInt = percentInt > 100 ? 100 : percentInt;
            percentNum.text = percentInt.ToString() + "%";
        }
    }
}
