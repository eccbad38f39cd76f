using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Every catchphrase voice, and the format a catchphrase is saved in:
/// "phrase0|phrase1|phrase2|voiceID|pitch".
/// </summary>
public class CatchPhraseBank : ScriptableObject
{
    private static CatchPhraseBank s_Instance;
    public static CatchPhraseBank Instance => s_Instance ??= CreateInstance<CatchPhraseBank>();

    [SerializeField]
    private List<CatchPhraseVoice> m_Voices = new List<CatchPhraseVoice>
    {
        new CatchPhraseVoice
        {
            itemID = "VOICE_STANDARD", DisplayName = "Standard", free = true,
            AllWords = new Dictionary<string, string>
            {
                { "HELLO", "event:/Catchphrase/Standard/Hello" },
                { "GOOD GAME", "event:/Catchphrase/Standard/GoodGame" },
                { "WINNER", "event:/Catchphrase/Standard/Winner" },
            }
        },
        new CatchPhraseVoice
        {
            itemID = "VOICE_ROBOT", DisplayName = "Robot",
            AllWords = new Dictionary<string, string>
            {
                { "HELLO", "event:/Catchphrase/Robot/Hello" },
                { "GOOD GAME", "event:/Catchphrase/Robot/GoodGame" },
                { "WINNER", "event:/Catchphrase/Robot/Winner" },
            }
        },
    };

    /// <summary>
    /// Returns null when no voice has the id.
    /// </summary>
    public CatchPhraseVoice GetVoiceFromItemID(string itemID)
    {
        return m_Voices.Find(v => v.itemID == itemID);
    }

    public static IEnumerable<string> GetDefaultFreeVoices()
    {
        return Instance.m_Voices.Where(v => v.free).Select(v => v.itemID);
    }

    /// <summary>
    /// The last two fields are the voice id and the pitch, every field before them is a phrase.
    /// The pitch is read with the current culture, as SaveCatchphrase writes it.
    /// </summary>
    public static void ParseCatchphrasePlayfabString(string data, out string[] phrases, out string voiceID, out float pitch)
    {
        string[] fields = data.Split('|');
        phrases = fields.Take(fields.Length - 2).ToArray();
        voiceID = fields[fields.Length - 2];
        pitch = float.Parse(fields[fields.Length - 1]);
    }
}
