/*
 * Each frame picks the button nearest this object along world x and shifts content so that
 * button's local x sits at zero; PanelPos instead snaps to the index saved as MapImgButton.
 */
using UnityEngine;

public class HorizontalScrollSnap : MonoBehaviour
{
    public Transform content;
    public Transform[] buttons;

    public int minButtonNum;

    void Update()
    {
        for (int i = 0; i < buttons.Length; i++)
        {
            if (Distance(i) < Distance(minButtonNum))
            {
                minButtonNum = i;
            }
        }
        Snap();
    }

    private float Distance(int button)
    {
        return System.Math.Abs(buttons[button].position.x - transform.position.x);
    }

    private void Snap()
    {
        content.localPosition = new Vector3(-buttons[minButtonNum].localPosition.x, content.localPosition.y, 0f);
    }

    public void PanelPos()
    {
        minButtonNum = PlayerSave.GetInt("MapImgButton");
        Snap();
    }
}
