/*
 * Shows a text on a semi-transparent panel for a set time and then fades both out. SetMessage
 * starts the display, and Update counts down and fades through SetAlpha.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Message : MonoBehaviour
{
    public Text text;
    public GameObject panel;
    public Image panelImage;
    public List<string> upgradeMessages;
    float displayTimeLeft;
    public float displayTime = 5f;
    public float fadeOutTime = 1f;
    public float panelAlpha = 0.5f;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (displayTimeLeft > 0) {
            displayTimeLeft -= Time.deltaTime;
            if (displayTimeLeft <= 0) {
                SetAlpha(0);
            } else if (displayTimeLeft < fadeOutTime) {
                // The fade covers only the last fadeOutTime seconds: with displayTime 5 and
                // fadeOutTime 1, alpha stays 1 for 4 s and is 0.5 with 0.5 s left.
                SetAlpha(displayTimeLeft / fadeOutTime);
            }
        }
    }

    public void SetMessage(UpgradeBehaviour.UpgradeType gotUpgrade) {
        // Messages are looked up by the enum's numeric value, so upgradeMessages must follow the
        // UpgradeType order.
        SetMessage(upgradeMessages[(int)gotUpgrade]);
    }

    public void SetMessage(string newString) {
        text.text = newString;
        displayTimeLeft = displayTime;
        SetAlpha(1);
    }

    private void SetAlpha(float alpha) {
        panel.SetActive(alpha > 0);
        Color color = text.color;
        color.a = alpha;
        text.color = color;
        color = panelImage.color;
        color.a = alpha * panelAlpha;
        panelImage.color = color;
    }
}
