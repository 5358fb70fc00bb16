/*
 * Pops the win panel's images and buttons in from zero scale one after another, and colours the
 * first star images yellow to show how many were earned.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class WinPanel : MonoBehaviour
{
    public Image victoryImage, crowImage;
    public Button nextBtn, homeBtn;
    public Image rewardImg;
    public Image[] stars; //0 1 2
    void Start()
    {
        // Each tween lasts 0.1 s and the delay grows by that amount, so the four elements start at
        // 0, 0.1, 0.2 and 0.3 s.
        float duration = .1f;
        float delay = 0;
        victoryImage.transform.localScale = Vector3.zero;
        victoryImage.transform.DOScale(Vector3.one, duration);
        delay += duration;

        crowImage.transform.localScale = Vector3.zero;
        crowImage.transform.DOScale(Vector3.one, duration).SetDelay(delay);
        delay += duration;

        homeBtn.transform.localScale = Vector3.zero;
        homeBtn.transform.DOScale(Vector3.one, duration).SetDelay(delay);
        delay += duration;

        nextBtn.transform.localScale = Vector3.zero;
        nextBtn.transform.DOScale(Vector3.one, duration).SetDelay(delay);
    }

    public void SetStars(int number)
    {
        // number must not exceed stars.Length; stars past number keep their current colour.
        for (int i = 0; i < number; i++)
        {
            stars[i].color = Color.yellow;
        }
    }


}
