// Stand-in for TextMeshPro's TMPro.TMP_Text, TextMeshProUGUI and TextMeshPro (com.unity.textmeshpro): text as data.
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }
}
