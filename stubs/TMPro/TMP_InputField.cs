// Stand-in for TextMeshPro's TMPro.TMP_InputField (com.unity.textmeshpro): the field's text as data.
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        public string text { get; set; } = "";

        // No change events are modelled, so setting without notifying is a plain set.
        public void SetTextWithoutNotify(string input)
        {
            text = input;
        }
    }
}
