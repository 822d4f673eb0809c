/*
 * Stats readout that rewrites eight Text fields every frame from ChallengeManager's per-round and
 * lifetime counters: skips, score, glass smashed, distance rolled, revives and games played.
 */
using UnityEngine;
using UnityEngine.UI;

public class LiveStats : MonoBehaviour {
    public Text skipsRound;
    public Text skipsTotal;
    public Text scoreTotal;
    public Text glassSmashTotal;

    public Text rolledRound;
    public Text rolledTotal;

    public Text revivesTotal;
    public Text gamesTotal;
    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        // Refreshed every frame, so values stay current without event wiring. Every Text reference
        // must be assigned in the inspector.
        skipsRound.text = "SkipsRound: " + ChallengeManager.SkipsThisRound;
        skipsTotal.text = "SkipsTotal: " + ChallengeManager.SkipsTotal;
        scoreTotal.text = "ScoreTotal: " + ChallengeManager.PointsScoredTotal;
        glassSmashTotal.text = "GlassSmashTotal: " + ChallengeManager.GlassSmashedTotal;

        rolledRound.text = "RolledRound: " + ChallengeManager.DistanceRolledThisRound;
        rolledTotal.text = "RolledTotal: " + ChallengeManager.DistanceRolledTotal;

        revivesTotal.text = "RevivesTotal: " + ChallengeManager.RevivesUsedTotal;
        gamesTotal.text = "GamesPlayedTotal: " + ChallengeManager.GamesPlayedTotal;
    }
}
