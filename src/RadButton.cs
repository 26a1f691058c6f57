/*
 * A Toggle that, after the base click handling flips isOn, tints its image with the pressed colour
 * while on and the normal colour while off.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class RadButton : Toggle 
{
    public override void OnPointerClick(PointerEventData eventData)
    {
        base.OnPointerClick(eventData);

        if (isOn)
        {
            image.color = colors.pressedColor;
        }
        else
        {
            image.color = colors.normalColor;
        }
    }
}
