/*
 * Serializable vote data: whether voting is on or has ended, an end message, and each of two
 * characters' id, name and image.
 */
using System;
using UnityEngine;


[Serializable]
public class VoteInfoData {
    public bool isVoteOn;
    public bool isVoteEnd;
    public string voteEndedMsg = String.Empty;
    
    [Serializable]
    public class CharacterInfo {
        public string id = String.Empty;
        public string name = String.Empty;
        public string image = String.Empty;
    }

    public CharacterInfo character0 = new CharacterInfo();
    public CharacterInfo character1 = new CharacterInfo();
}
