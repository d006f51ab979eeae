/*
 * Tutorial progress models. A Place holds its steps, and TutorialModel tracks the current place
 * and step id, walks through the steps via next_step_id links and reports checkpoints to the
 * server.
 */
using UnityEngine; 
using System.Collections.Generic;
using System.Linq;

public class Place
{
    public int place_id;
    public int next_place_id;
    public PlaceData[] place_datas;
    public string place_data;
    public Step[] steps;
    public bool is_complete ;

    /// <summary>
    /// Returns the first non-null step with the given id, or null when steps is null or nothing
    /// matches.
    /// </summary>
    public Step FindStep(int stepId)
    {
        Step step = null;

        if (steps != null)
        {
            var findSteps = steps.Where(x => (x != null && x.step_id == stepId));
            if (findSteps.Count() > 0)
            {
                step = findSteps.FirstOrDefault();
            }
        }

        return step;
    }
}

public class PlaceData
{
    public MonsterStats[] monsters;
    public MonsterStats[] enemies;
}

public class Step
{
    public int step_id;
    public int next_step_id;
    public int[] open_place_ids;
    public GlobalStoryScene[] global_story;
}

public class TutorialModel : Model
{
    public int current_place_id;
    public int current_step_id;
    public int[] opening_place_ids;
    public List<int> complete_place_ids;
    public Place place;
    public int tutorial_status;
    public bool is_last_step;

    /// <summary>
    /// Moves current_step_id to the current step's next_step_id and returns the step found there,
    /// which is null if the place lacks it. With no current step, nothing changes.
    /// </summary>
    public Step NextStep()
    {
        Step currentStep = CurrentStep;
        Step nextStep = null;

        if (currentStep != null)
        {
            current_step_id = currentStep.next_step_id;
            nextStep = CurrentStep;
        }

        return nextStep;
    }

    public Step CurrentStep
    {
        get
        {
            return place == null ? null : place.FindStep(current_step_id);
        }
    }

    public int marvinId = 20130;
    /// <summary>
    /// Requires place to be set. The mark, holding the place id and the given step, is serialized
    /// with ToString and sent as the data field of a POST.
    /// </summary>
    public void MarkCheckPoint(int step, HttpRequest.OnSuccess onSuccess, HttpRequest.OnFailure onFailure)
    {
        Dictionary<string, string> parameter = new Dictionary<string, string>();
        ApiTutorialMark mark = new ApiTutorialMark();
        mark.place_id = place.place_id;
        mark.step_id = step;        
        string data = mark.ToString();
        
        parameter.Add("data", data);

        ServerApi.Instance.ReadObject<ServerApiResponse<object>, object>(
            ApiTutorialMark.Api,
            onFailure,
            onSuccess,
            parameter, RequestType.POST);
    }
}
