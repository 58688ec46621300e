using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace IxviRen.UI
{
    /// <summary>
    /// A full-screen image used for fades between scenes.
    /// </summary>
    [RequireComponent(typeof(Image))]
    public class TransitionImageEffect : MonoBehaviour
    {
        public float FadeTime = 1f;

        /// <summary>
        /// Turns the image black, then fades it to clear.
        /// </summary>
        public void FadeFromBlack()
        {
            var image = GetComponent<Image>();
            DOTween.Kill(image);
            image.color = Color.black;
            image.DOFade(0f, FadeTime);
        }
    }
}
