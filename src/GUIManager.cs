/*
 * Shows the current dialogue line in a box near the bottom of the screen, steps through lines on
 * timers and fades the box in and out. OpenDiag picks a dialogue index into DialoguePlayer's lists
 * and resets the line and timer. Update then advances currentLine each time the line's duration
 * passes. After the last line it sets fadingOut, so alpha eases to zero and CloseDiag hides the
 * box. The state is static, so other scripts call OpenDiag, CloseDiag and the getters without an
 * instance.
 */
using UnityEngine;

public class GUIManager : MonoBehaviour {

	public static bool showDiag;
    public GUISkin skin;
	private static int currentDiag = -1;
	private static int currentLine = 0;
	
	public Rect diagBox;
    private static float lastDiagChange = 0;
    private float lineChangeInterval;
    private static float diagChangeInterval;
    private static float GUIalpha;
    private static bool fadingOut;
    private string silenceString = "[...]";

    private static float fadeDuration = 1f;

	void Start () {
		showDiag = false;
		currentDiag = -1;
		currentLine = 0;
	}
	
	
	void Update ()
    {
        
        if (!showDiag)
            return;

        // Lerp by a fixed fraction never lands exactly on 0 or 1, so alpha is snapped to its ends.
        // The fadingOut check below needs an exact 0.
        if (GUIalpha > 0.99)
            GUIalpha = 1;
        if (GUIalpha < 0.01)
            GUIalpha = 0;
        

        lastDiagChange += Time.deltaTime;

        // A line equal to silenceString also fades the box out, while OnGUI keeps showing the
        // previous line's text.
        if ((fadingOut && lastDiagChange >= diagChangeInterval) || DialoguePlayer.LevelDialogues[currentDiag][currentLine] == silenceString)
            GUIalpha = Mathf.Lerp(GUIalpha, 0f, 0.05f);
        else
        {
            if (GUIalpha < 1)
            {
                GUIalpha = Mathf.Lerp(GUIalpha, 1f, 0.05f);
                // Holding the timer at zero while fading in makes a line's duration count from
                // full opacity.
                lastDiagChange = 0;
            }
        }

        if (fadingOut && GUIalpha == 0)
        {
            CloseDiag();
		}
        else
        {
            if (!fadingOut && lastDiagChange >= diagChangeInterval)
            {
                // On the last line the box starts fading instead of advancing. With three lines,
                // index 2 sets fadingOut.
                if (currentLine == DialoguePlayer.LevelDialogues[currentDiag].Count - 1 || DialoguePlayer.LevelDialogues[currentDiag].Count == 1)
                {
                    fadingOut = true;
                }
                else
                {
                    currentLine++;
                
                }
                // Durations count as seconds because they are compared with accumulated
                // Time.deltaTime.
                diagChangeInterval = DialoguePlayer.lineDurations[currentDiag][currentLine];
                lastDiagChange = 0;
            }
        }
	}

	
	/// <summary>
	/// A gameOver call opens the last dialogue and a faint call the second-to-last. Any other call
	/// opens the one after the current one, so from -1 the first call opens dialogue 0.
	/// </summary>
	public static void OpenDiag(int diagNumber = -1, bool gameOver = false, bool faint = false)
	{
        showDiag = true;
        lastDiagChange = 0;
        fadingOut = false;
			
        if(diagNumber >= 0)
            currentDiag = diagNumber;
        else
        {
            if (gameOver)
            {
                currentDiag = DialoguePlayer.LevelDialogues.Count - 1;
            }
            else if(faint)
            {
                currentDiag = DialoguePlayer.LevelDialogues.Count - 2;
            }
            else
            {
                currentDiag = currentDiag + 1;
            }
        }
        Debug.Log("Open Diag, number "+ currentDiag );
		currentLine = 0;
        diagChangeInterval = DialoguePlayer.lineDurations[currentDiag][0];

	}
	
	public static void CloseDiag()
	{
        Debug.Log("Close Diag");
		showDiag = false;
        fadingOut = false;
	}

    public static int GetDiag()
    {
        return currentDiag;
    }

    public static int GetLine()
    {
        return currentLine;
    }

	void OnGUI() 
	{
        if (!showDiag)
            return;

        GUI.skin = skin;
        Color c = GUI.color;
        c.a = GUIalpha;
        GUI.color = c;
        diagBox.width = Screen.width;

        diagBox.x = Screen.width / 2 - diagBox.width / 2;
        diagBox.y = Screen.height * 0.75f - diagBox.height / 2;
        // Color code 0 shows black text and 1 shows red. Any other code leaves the skin's existing
        // text color.
        switch (DialoguePlayer.lineColors[currentDiag][currentLine])
        {
            case 0:
                skin.box.normal.textColor = Color.black;  
            break;

            case 1:
                skin.box.normal.textColor = Color.red;  
            break;
        }
        string lineToDisplay = DialoguePlayer.LevelDialogues[currentDiag][currentLine];

        GUI.Box(diagBox, lineToDisplay == silenceString ? DialoguePlayer.LevelDialogues[currentDiag][currentLine-1] : lineToDisplay);
	}
	
}
