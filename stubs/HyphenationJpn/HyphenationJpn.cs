// Stand-in for the HyphenationJpn UI component: SetText puts the text into the Text on its object;
// line breaking is the renderer's and stays plain.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class HyphenationJpn : UIBehaviour
{
    public void SetText(string text)
    {
        GetComponent<Text>().text = text;
    }
}
