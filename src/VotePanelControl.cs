/*
 * Drives the voting panel: downloads the current vote description, loads both hero head images,
 * and chooses whether to show the vote buttons, an already-voted panel or an end-of-vote message.
 * Init starts the download coroutine, which parses the JSON and then calls SetPanelState. The
 * player's choice in VotedLeft or VotedRight is logged, stored in the profile and followed by the
 * already-voted panel. Head images are read from a local cache folder keyed by character id, or
 * downloaded and then written there as PNG.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class VotePanelControl : MonoBehaviour {

    private enum textureTarget {LEFT_VOTE, RIGHT_VOTE, INFO_PANEL};

    public GameObject votePanel, infoPanel, infoPanel_VoteEnded, infoPanel_AlreadyVoted;

    public Color leftColor, rightColor;

    public Animator VoteAnimator;

    public Text leftHeroName, rightHeroName, votedForHeroName, votedEndedText;

    public Image leftHeroHead, rightHeroHead, votedForHeroHead;

    /// <summary>
    /// Null until GetVoteData succeeds; every method reached from SetPanelState or the vote buttons
    /// assumes it is set.
    /// </summary>
    private VoteInfoData currentVoteData;

    public void Init()
    {
        // Started by name, so it can also be stopped by name with StopCoroutine.
        StartCoroutine("GetVoteData");
    }

    private void SetPanelState()
    {
        // With no data nothing changes, so the panels keep whatever state the scene gave them.
        if (currentVoteData != null)
        {
            if (currentVoteData.isVoteOn)
            {
                if (currentVoteData.isVoteEnd)
                {
                    InitEndVoteMessage();
                }
                else
                {
                    //look to see if the player has already voted today
                    if (Singleton.DataManager.ProfileManager.Viewer.CanVoteToday())
                    {
                        InitVotePanel();
                    }
                    else
                    {
                        InitInfoPanel();
                    }
                }
            }
            else
            {
                //Vote is off so deactivate all panels
                votePanel.SetActive(false);
                infoPanel.SetActive(false);
            }
        }
    }

    private void InitVotePanel()
    {
        leftHeroName.text = currentVoteData.character0.name;
        rightHeroName.text = currentVoteData.character1.name;

        // Shown through an Animator bool rather than SetActive; ChangeStateAfterVote clears the
        // same bool.
        VoteAnimator.SetBool("VotePanelVisible", true);
    }

    private void InitInfoPanel()
    {
        // Fills in the voted-for name, colour and head before the trigger reveals the panel.
        SetInfoPanelData();

        VoteAnimator.SetTrigger("InfoPanelVisible");
    }

    private void InitEndVoteMessage()
    {
        // The info panel holds two sub-panels, and only the vote-ended one is shown here.
        infoPanel_VoteEnded.SetActive(true);
        infoPanel_AlreadyVoted.SetActive(false);

        votedEndedText.text = currentVoteData.voteEndedMsg;

        VoteAnimator.SetTrigger("InfoPanelVisible");
    }

    public void VotedLeft()
    {
        // Logs and stores the hero's name rather than its id; SetInfoPanelData later matches the
        // stored name against the names in currentVoteData.
        Singleton.BIManager.LogEvent(BIManager.MENU_MAIN.VOTE, "heroName", currentVoteData.character0.name);
        Singleton.DataManager.ProfileManager.Writer.SetVoteData(currentVoteData.character0.name);
        ChangeStateAfterVote();
    }

    public void VotedRight()
    {
        Singleton.BIManager.LogEvent(BIManager.MENU_MAIN.VOTE, "heroName", currentVoteData.character1.name);
        Singleton.DataManager.ProfileManager.Writer.SetVoteData(currentVoteData.character1.name);
        ChangeStateAfterVote();
    }

    public void ChangeStateAfterVote()
    {
        // The data is set before the vote panel is hidden, so the info panel shows the new choice;
        // the head image arrives later from the coroutine.
        SetInfoPanelData();
        VoteAnimator.SetBool("VotePanelVisible",false);
    }

    private void SetInfoPanelData()
    {
        
        // The stored name is shown as-is. If it matches neither hero below, the colour and head
        // image keep their previous values.
        votedForHeroName.text = Singleton.DataManager.ProfileManager.Viewer.GetWhatPlayerVotedFor();

        //Selects the appropriate color for the Already Voted text.
        if(currentVoteData.character0.name == Singleton.DataManager.ProfileManager.Viewer.GetWhatPlayerVotedFor())
        {
            votedForHeroName.color = leftColor;
            StartCoroutine(LoadHeroGraphic(currentVoteData.character0, textureTarget.INFO_PANEL));
        }
        else if (currentVoteData.character1.name == Singleton.DataManager.ProfileManager.Viewer.GetWhatPlayerVotedFor())
        {
            votedForHeroName.color = rightColor;
            StartCoroutine(LoadHeroGraphic(currentVoteData.character1, textureTarget.INFO_PANEL));
        }
    }

    private IEnumerator GetVoteData()
    {
        string path = DataManager.PathData.VoteDataPath;

        WWW www = new WWW(path);
        
        yield return www;

        // On a download error nothing is parsed, and the panels stay as they were.
        if (www.error == null)
        {
            currentVoteData = JsonUtility.FromJson< VoteInfoData >(www.text);

            // Both head loads run as separate coroutines and may finish after SetPanelState has
            // already shown the panel.
            StartCoroutine(LoadHeroGraphic(currentVoteData.character0, textureTarget.LEFT_VOTE));
            StartCoroutine(LoadHeroGraphic(currentVoteData.character1, textureTarget.RIGHT_VOTE));

            SetPanelState();
        }
        www.Dispose();
    }
    
    private IEnumerator LoadHeroGraphic(VoteInfoData.CharacterInfo characterInfo, textureTarget target)
    {
        Sprite spriteToUse= null;

        // A cached file for this character id is used first; it is read synchronously, with no
        // download.
        if(System.IO.File.Exists(DataManager.PathData.VoteHeadLocalPath +"/"+ characterInfo.id))
        {
             var bytes = System.IO.File.ReadAllBytes(DataManager.PathData.VoteHeadLocalPath + "/" + characterInfo.id);
             // The 100x100 size is only a starting size, because LoadImage resizes the texture to
             // the decoded image.
             Texture2D myTexture = new Texture2D(100, 100, TextureFormat.RGB24, false);
             myTexture.LoadImage(bytes);
             myTexture.filterMode = FilterMode.Point; 
             Rect myRect = new Rect(0,0, myTexture.width, myTexture.height);
             // The pivot is at the centre with 100 pixels per unit, and the download branch builds
             // its sprite the same way.
             spriteToUse = Sprite.Create(myTexture, myRect, new Vector2(0.5f, 0.5f), 100);
        }
        else
        {
            WWW www = new WWW(characterInfo.image);

            yield return www;

            Texture2D texture = new Texture2D(100, 100, TextureFormat.RGB24, false);
            // A failed download or an answer that is no image is neither shown nor cached, so the
            // next Init fetches the image again.
            if (www.error != null || !texture.LoadImage(www.bytes))
            {
                www.Dispose();
                yield break;
            }
            texture.filterMode = FilterMode.Point;
            Rect rec = new Rect(0, 0, texture.width, texture.height);
            spriteToUse = Sprite.Create(texture, rec, new Vector2(0.5f, 0.5f), 100);
            
            // The cache folder is created on first use so WriteAllBytes has a directory to write
            // into.
            if (!System.IO.Directory.Exists(DataManager.PathData.VoteHeadLocalPath))
				{
				    System.IO.Directory.CreateDirectory(DataManager.PathData.VoteHeadLocalPath);
				}
            
           // Whatever format was downloaded, the cached copy is stored re-encoded as PNG.
           var bytes = texture.EncodeToPNG();
           
           System.IO.File.WriteAllBytes(DataManager.PathData.VoteHeadLocalPath +"/"+characterInfo.id, bytes);
            www.Dispose();
            www = null;
        }

        // The same coroutine serves all three image slots, and target picks which Image gets the
        // sprite.
        switch (target)
        {
            case textureTarget.LEFT_VOTE: leftHeroHead.sprite = spriteToUse;
                break;
            case textureTarget.RIGHT_VOTE: rightHeroHead.sprite = spriteToUse;
                break;
            case textureTarget.INFO_PANEL: votedForHeroHead.sprite = spriteToUse;
                break;
        }
    }
}
