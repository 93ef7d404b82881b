/*
 * Fills a dialogue popup with the lines of one room. A room is a JSON array in the Addressables
 * text asset Assets/Text/dialogues/<room>.json, one object per line: "character" (madison,
 * arkadiusz, avril, jake, lewis, medussa or thelma; left out for a line without a speaker) and
 * "text", plus optionally "sound" (a SoundManager clip name), "loot" (hp, u or att) and
 * "question" with "answers" (three strings), "correct" (1 to 3), "correct_reply" and
 * "wrong_reply". Load blocks until the asset is read, so the popup can be shown right after it.
 */
using LitJson;
using UnityEngine;
using UnityEngine.AddressableAssets;

public static class DialogueStrings
{
    public static void Load(string room, PopupText popup)
    {
        TextAsset asset = Addressables.LoadAssetAsync<TextAsset>("Assets/Text/dialogues/" + room + ".json").WaitForCompletion();
        JsonData lines = JsonMapper.ToObject(asset.text);

        popup.ClearMessages();
        for (int i = 0; i < lines.Count; i++)
        {
            JsonData line = lines[i];
            DialogQuestion question = null;
            if (line.ContainsKey("question"))
            {
                JsonData q = line["question"];
                question = new DialogQuestion((string)q["answers"][0], (string)q["answers"][1], (string)q["answers"][2],
                    (int)q["correct"], (string)q["correct_reply"], (string)q["wrong_reply"]);
            }
            LootAction loot = line.ContainsKey("loot") ? Loot.ParseLootAction((string)line["loot"]) : LootAction.NONE;
            string name = line.ContainsKey("character") ? (string)line["character"] : null;

            popup.AddMessage(popup.GetDialogCharacter(name), (string)line["text"], question, loot);
            if (line.ContainsKey("sound"))
            {
                popup.getLastMessage().sound = (string)line["sound"];
            }
        }
    }
}
