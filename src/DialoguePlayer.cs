/*
 * Parses dialogue from an XML text asset into three static lists that GUIManager reads by dialogue
 * index and line index. Awake resets the lists and parses the asset. Only Level elements whose
 * number attribute equals currentLevel are read. Each child of such a level becomes one dialogue,
 * and each child of a dialogue becomes one line, whose text, duration and color go to the same
 * indices in the three lists.
 */
using UnityEngine;
using System.Xml; 
using System.Collections.Generic;

public class DialoguePlayer : MonoBehaviour {

    public int currentLevel = 1;
    public TextAsset GameAsset;
    public static List<List<string>> LevelDialogues;
    public static List<List<int>> lineDurations;
    public static List<List<int>> lineColors;


	void Awake ()
    {
        LevelDialogues = new List<List<string>>();
        lineDurations = new List<List<int>>();
        lineColors = new List<List<int>>();

        GetDialogue();
	}

    public void GetDialogue()
    {

        XmlDocument xmlDocument = new XmlDocument();
        xmlDocument.LoadXml(GameAsset.text);

        XmlNodeList levelRoot = xmlDocument.GetElementsByTagName("Level");

        foreach (XmlNode levelNode in levelRoot)
        {
            // Levels whose number differs from currentLevel are skipped. A missing or non-integer
            // number attribute throws an exception.
            if (int.Parse(levelNode.Attributes["number"].Value) != currentLevel)
                continue;

            XmlNodeList diagRoot = levelNode.ChildNodes;

            Debug.Log("Found " + diagRoot.Count + " diag in level");
            foreach (XmlNode diagNode in diagRoot)
            {
                List<string> lines = new List<string>();
                List<int> durations = new List<int>();
                List<int> colors = new List<int>();

                XmlNodeList diagList = diagNode.ChildNodes;
                foreach (XmlNode lineNode in diagList)
                {
                    lines.Add(lineNode.InnerText);
                    durations.Add(int.Parse(lineNode.Attributes["duration"].Value));
                    colors.Add(int.Parse(lineNode.Attributes["color"].Value));
                }
                // Adding to all three lists together keeps index i of each list pointing at the
                // same dialogue.
                LevelDialogues.Add(lines);
                lineDurations.Add(durations);
                lineColors.Add(colors);
            }

           
        }


    }
}
