using System.Xml.Serialization;
using UnityEngine;

public class StageMap {
    public int area_id;
    public int room_id;    // 현재 진행중인 Stage ID (진행 중인 스테이지가 없으면 0)
    public int difficulty;
    public int page;
    
    public int max_difficulty;
    public bool is_complete;
    
    public Stage[] stages;
    public GlobalStory[] global_story;
    public bool is_active;
    public PvPArena pvp_arena;
    public Area criteria_area;
    public CandyHuntingEventInfo event_info;
    
    public int current_stage {
        get { return this.room_id; }
    }
	
    public bool IsClear {
        get { return this.is_complete; }
    }
	
	//return the first incomplete step, if all steps are complete, return the last step.
	public Step GetCurrentStep()
	{
		if(stages == null)
			return null;

		for(int i=0;i<stages.Length;i++)
		{
			Stage stage = stages[i];
			if(stage == null)
				continue;
			if(stage.status != 15)
				return stage;
			if(stage.status == 15)
			{
				// Status 15 marks a finished stage; the first non-15 entry right after one is the
				// current step.
				if( i+1 < stages.Length && stages[i+1] != null && stages[i+1].status != 15)
					return stages[i+1];
			}

		}
		// Reached when every non-null stage is 15, including when only nulls follow the last 15;
		// throws when stages is empty.
		return stages[stages.Length-1];
	}

    public int difficultyToLevel() {
		if (difficulty == 1) {
			return 0;
		} else if (difficulty == 2) {
			return 1;
		} else if (difficulty == 3) {
			return 2;
		} else if (difficulty == 4) {
			return 3;
		} else if (difficulty == 5 || difficulty == 6) {
			return 4;
		} else {
			return 0;
		}
    }
	
    public GlobalStory FindGlobalStory(int placeId, int eventId) {
        GlobalStory result = null;
			
        if (this.global_story != null) {
            foreach (GlobalStory story in this.global_story) {   
                // First match wins; null entries are skipped.
                if ((story != null) && (story.place_id == placeId) && (story.event_id == eventId)) {
                    result = story;
                    break;
                }
            }
        }
			
        return result;
    }
}
