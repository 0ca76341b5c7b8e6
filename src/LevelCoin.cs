/*
 * Each Init gives the coin an even chance of being active or inactive, because Random.Range with
 * int arguments excludes its maximum and returns 0 or 1.
 */
using UnityEngine;

public class LevelCoin : MonoBehaviour
{
    public void Init()
    {
        if (Random.Range(0, 2) == 0)
        {
            Show();
        }
        else
        {
            Hide();
        }
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
