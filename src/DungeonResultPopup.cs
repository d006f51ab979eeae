/*
 * Shows the end-of-dungeon result popup. SetupResult lays out the stars, up to three acquired
 * pumpkin monsters, the seed, crystal and candy bars, and the party's EXP gauges, and moves rows
 * up to fill the space of rows it hides. After the base show, FinishShow runs a chain of
 * animations: the new-star effect, the acquired-monster reveals, the number counters, then the EXP
 * gauges and level-up effects. Each stage counts its pending callbacks in animatingNumberCount or
 * monstersLevelupCount and starts the next stage only when that counter reaches zero. At the end
 * the popup becomes ready and hides itself after one second; Close then runs the closed callback
 * and destroys the object.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;


public class DungeonResultPopup : Popup
{
    public UISlicedSprite backgroundSprite;
    public UISprite[] starIcons;
    public GameObject starEffectPrefab;
    public GameObject monsterLevelUpPrefab;

    public GameObject[] accquiredMosntersOverlay;
    /// <summary>
    /// Three acquired-monster slots. Index 1 is used alone, and indexes 0 and 2 are used for a
    /// pair. StartResultAnimation reveals only the slots that SetupResult activated.
    /// </summary>
    public GameObject[] accquiredMonsters;

    public GameObject seedBar;
    public UILabel previousSeedLabel;
    public UILabel currentSeedLabel;
    public AnimNumber seedAnim;

    public GameObject crystalBar;
    public UILabel previousCrystalLabel;
    public UILabel currentCrystalLabel;
    public AnimNumber crystalAnim;

    public GameObject candyBar;
    public UILabel previousCandyLabel;
    public UILabel currentCandyLabel;
    public AnimNumber candyAnim;

    public GameObject myMonstersContainer;
    /// <summary>
    /// One slot per party monster, filled in the order of the non-null entries in result.monsters.
    /// </summary>
    public GameObject[] myMonsters;

    public AudioClip levelUpClip;
    public AudioClip gaugeIncreaseClip;

    /// <summary>
    /// Looping gauge sounds keyed by EXP gauge name, which is the slot index as a string, so
    /// OnFinishAnimatingExp can stop the right one.
    /// </summary>
    private Dictionary<string, AudioSource> gaugeClipSources = new Dictionary<string, AudioSource>();

    public delegate void OnClosedDelegate();

    private OnClosedDelegate closedCallback;
    private DungeonResult result;
    /// <summary>
    /// Number counters still running; when it drops to zero the EXP stage starts.
    /// </summary>
    private int animatingNumberCount;
    /// <summary>
    /// EXP and level-up animations still pending; reaching zero or below makes the popup ready and
    /// schedules the auto-hide.
    /// </summary>
    private int monstersLevelupCount;

    public DungeonResultPopup()
    {
    }


    /**
     * Factory method to create ready to show dungeonResult popup
     */
    private static DungeonResultPopup Create()
    {
        // Returns null and logs an error when no PopupManager exists.
        DungeonResultPopup popup = null;
        PopupManager instance = PopupManager.Instance;
        if (instance != null)
        {
            popup = instance.CreatePopup<DungeonResultPopup>(instance.dungeonResultPrefab);
        }
        else
        {
            Debug.LogError("Null PopupManager");
        }

        return popup;
    }

    public static void Show(DungeonResult result, OnClosedDelegate callback)
    {
        DungeonResultPopup popup = Create();
        popup.gameObject.SetActive(true);
        popup.closedCallback = callback;
        // The layout is built before the base Show runs.
        popup.SetupResult(result);
        popup.Show();
    }

    private void SetupResult(DungeonResult result)
    {
        this.result = result;

        // Stars
        int starCount = result.clear_level - 1;
        // The number of visible stars is clear_level - 1: clear_level 3 shows the first two icons,
        // and clear_level 1 or below shows none.
        for (int i = 0; i < starIcons.Length; i++)
        {
            starIcons[i].enabled = i < starCount;
        }

        // Running vertical shift built up from hidden rows; the later bars, the party container
        // and the background all use the total.
        float moveOffset = 0;

        // Accquired monsters
        List<MonsterStats> pumpkinMonsters = new List<MonsterStats>();
        // Only Monster-type pumpkin results with a non-null monster count toward the acquired
        // slots.
        foreach (var pumpkinGacha in result.pumpkin_gachas)
        {
            if (pumpkinGacha.pumpkin_type == (int)DungeonResultPumpkinType.Monster)
            {
                if (pumpkinGacha.monster != null)
                    pumpkinMonsters.Add(pumpkinGacha.monster);
            }
        }

        if (pumpkinMonsters.Count > 0)
        {
            // One monster goes to the middle slot and two go to the outer slots; three or more
            // fill all three slots, and any monster past the third is not shown.
            if (pumpkinMonsters.Count == 1)
            {
                accquiredMonsters[1].SetActive(true);
                SetupAccquiredMonster(accquiredMonsters[1], pumpkinMonsters[0]);
            }
            else if (pumpkinMonsters.Count == 2)
            {
                accquiredMonsters[0].SetActive(true);
                SetupAccquiredMonster(accquiredMonsters[0], pumpkinMonsters[0]);
                accquiredMonsters[2].SetActive(true);
                SetupAccquiredMonster(accquiredMonsters[2], pumpkinMonsters[1]);
            }
            else
            {
                accquiredMonsters[0].SetActive(true);
                SetupAccquiredMonster(accquiredMonsters[0], pumpkinMonsters[0]);
                accquiredMonsters[1].SetActive(true);
                SetupAccquiredMonster(accquiredMonsters[1], pumpkinMonsters[1]);
                accquiredMonsters[2].SetActive(true);
                SetupAccquiredMonster(accquiredMonsters[2], pumpkinMonsters[2]);
            }
        }
        else
        {
            // With no acquired monsters, their 130-unit row is dropped and the seed bar moves up
            // into it.
            moveOffset = 130;
            seedBar.transform.localPosition = new Vector3(
                seedBar.transform.localPosition.x,
                seedBar.transform.localPosition.y + moveOffset,
                seedBar.transform.localPosition.z
            );
        }

        // Both labels start at the previous totals; the counters later run from the previous to
        // the current values.
        currentSeedLabel.text = result.previous_seed.ToString();
        previousSeedLabel.text = result.previous_seed.ToString();

        currentCrystalLabel.text = result.previous_crystal.ToString();
        previousCrystalLabel.text = result.previous_crystal.ToString();

        currentCandyLabel.text = result.previous_point.ToString();
        previousCandyLabel.text = result.previous_point.ToString();

        // In the event area each bar is shown only if its gain is positive, and each hidden bar
        // adds 38 to the shift. The crystal and candy bars move by whatever total has built up
        // before them. Example: no acquired monsters and no seed gain give 130 + 38 = 168 by the
        // time the crystal bar is placed.
        if (EventManager.Instance.IsInEventArea)
        {
            if (result.Seed <= 0)
            {
                seedBar.SetActive(false);
                moveOffset += 38;
            }

            if (result.Crystal <= 0)
            {
                crystalBar.SetActive(false);
                moveOffset += 38;
            }
            else
            {
                crystalBar.transform.localPosition = new Vector3(
                    crystalBar.transform.localPosition.x,
                    crystalBar.transform.localPosition.y + moveOffset,
                    crystalBar.transform.localPosition.z
                );
            }

            if (result.Point <= 0)
            {
                candyBar.SetActive(false);
                moveOffset += 38;
            }
            else
            {
                candyBar.transform.localPosition = new Vector3(
                    candyBar.transform.localPosition.x,
                    candyBar.transform.localPosition.y + moveOffset,
                    candyBar.transform.localPosition.z
                );
            }
        }
        else
        {
            // Outside the event area the candy bar is always hidden. The crystal bar moves only by
            // the 130 from an empty acquired row, because the seed bar is never hidden here.
            if (result.Crystal > 0)
            {
                if (moveOffset > 0)
                {
                    crystalBar.transform.localPosition = new Vector3(
                        crystalBar.transform.localPosition.x,
                        crystalBar.transform.localPosition.y + moveOffset,
                        crystalBar.transform.localPosition.z
                    );
                }
            }
            else
            {
                crystalBar.SetActive(false);
                moveOffset += 38;
            }

            candyBar.SetActive(false);
            moveOffset += 38;
        }

        int count = 0;
        // Null entries are skipped without taking a slot, so count is the index among non-null
        // monsters. AnimatingMonsterExp and OnFinishAnimatingExp use the same numbering, and the
        // number of non-null monsters has to fit in myMonsters.
        foreach (var monster in result.monsters ?? new MonsterStats[0])
        {
            if (monster == null)
                continue;
            
            GameObject myMonsterContainer = myMonsters[count];
            myMonsterContainer.SetActive(true);

            GameObject monsterIcon = myMonsterContainer.transform.FindChild("Icon").gameObject;

            if (DevelopmentSettings.USE_LOCAL_RESOURCE)
            {
                GUIHelper.SetUITexture(monsterIcon, monster.Icon, Vector3.zero);
            }
            else
            {
                GUIHelper.SetTexture(
                    monsterIcon, 
                    "Monster_HeadShot", 
                    monster.ResourceId, 
                    SetTexture.HeadShotPlaceHolder,
                    monster.previous_level.IsMonstersDead
                );                
            }
            
            GameObject gauge = myMonsterContainer.transform.FindChild("EXP").gameObject;
            UIGaugeBar gaugeBar = gauge.GetComponent<UIGaugeBar>();
            // Gauges start at the previous EXP so that AnimatingMonsterExp can animate them to the
            // current value.
            gaugeBar.SetValue(monster.previous_level.ExpPercent);

            count++;
        }

        // Moves the party container up and shrinks the background's vertical scale by the same
        // total. Example: no acquired monsters, outside the event area and no crystal give 130 +
        // 38 + 38 = 206.
        if (moveOffset > 0)
        {
            myMonstersContainer.transform.localPosition = new Vector3(
                myMonstersContainer.transform.localPosition.x,
                myMonstersContainer.transform.localPosition.y + moveOffset,
                myMonstersContainer.transform.localPosition.z
            );

            backgroundSprite.transform.localScale = new Vector3(
                backgroundSprite.transform.localScale.x,
                backgroundSprite.transform.localScale.y - moveOffset,
                backgroundSprite.transform.localScale.z
            );
        }
    }

    /// <summary>
    /// Fills a slot's Monster panel with the icon and the name. The name goes into the first
    /// UILabel under the panel and is left as it is when monster.name is null.
    /// </summary>
    private void SetupAccquiredMonster(GameObject go, MonsterStats monster)
    {
        Debug.Log(string.Format("*** Monster {0} : {1}", monster.monster_id, monster.name));

        GameObject monsterPanel = go.transform.FindChild("Monster").transform.gameObject;
        monsterPanel.SetActive(true); 

        GameObject monsterIcon = monsterPanel.transform.FindChild("Monster Image").transform.gameObject;

        if (DevelopmentSettings.USE_LOCAL_RESOURCE)
            GUIHelper.SetUITexture(monsterIcon , monster.Icon, Vector3.zero);
        else        
            GUIHelper.SetTexture(monsterIcon , "Monster_HeadShot", monster.ResourceId, SetTexture.HeadShotPlaceHolder);

        UILabel monsterName = monsterPanel.GetComponentInChildren<UILabel>();
        if (monsterName != null && monster.name != null)
            monsterName.text = monster.name;
    }
    
    public override void Show()
    {
        base.Show();
    }

    protected override void FinishShow()
    {
        // ready stays false for the whole animation chain and becomes true again only in
        // OnFinishMonsterLevelupAnimation or AutoHide.
        ready = false;
        StartCoroutine(StartResultAnimation());
    }

    private IEnumerator StartResultAnimation()
    {
        // An open_level higher than clear_level means a new star. The effect goes on icon
        // open_level - 2: for example, clear_level 2 and open_level 3 place it on the second icon,
        // the first one still hidden.
        if (result.open_level > result.clear_level)
        {
            // Show up star effect
            int iconIndex = result.open_level - 2;
            // The effect is parented to the star icons' parent so that the copied local position
            // lines up; z -1 keeps it in front.
            GameObject star = NGUITools.AddChild(starIcons[0].gameObject.transform.parent.gameObject, starEffectPrefab);
            star.transform.localPosition = new Vector3(
                starIcons[iconIndex].transform.localPosition.x, 
                starIcons[iconIndex].transform.localPosition.y, 
                -1f
            );

            yield return new WaitForSeconds(1f);
        }
  
        // Active slots are revealed one at a time: first a level-up effect without text, then
        // after 0.15 s the monster panel replaces the default placeholder.
        foreach (var winMonster in accquiredMonsters)
        {
            if (winMonster.activeSelf)
            {
                GameObject effect = NGUITools.AddChild(winMonster, monsterLevelUpPrefab);
                effect.transform.localPosition = new Vector3(0f, 0f, -10f);
                effect.transform.FindChild("text_panel").gameObject.SetActive(false);

                yield return new WaitForSeconds(0.15f);

                winMonster.transform.FindChild("Monster").gameObject.SetActive(true);
                winMonster.transform.FindChild("Monster_default").gameObject.SetActive(false);
                yield return new WaitForSeconds(0.1f);
            }
        }

        // The counter stage starts only after every reveal has finished its waits.
        StartAnimSeedCrystal();
    }
    
    /// <summary>
    /// Sets ready again before calling Hide.
    /// </summary>
    private IEnumerator AutoHide(float delay)
    {
        yield return new WaitForSeconds(delay);
        ready = true;
        Hide();
    }

    protected override void Close()
    {
        // Deactivates first, runs the closed callback, then destroys the popup.
        gameObject.SetActive(false);

        if (closedCallback != null)
        {
            closedCallback();
        }
        
        Destroy(gameObject);
    }

    /// <summary>
    /// Starts one counter for each positive gain and counts them. The candy counter also requires
    /// the event area, matching SetupResult, which shows the candy bar only there. If no counter
    /// starts, it goes straight to the EXP stage.
    /// </summary>
    private void StartAnimSeedCrystal()
    {
        if (result.Seed > 0)
        {
            animatingNumberCount++;

            seedAnim.StartAnimation(result.previous_seed, result.current_seed, new AnimNumber.OnFinishAnimation(OnFinishAnimatingNumber));
        }

        if (result.Crystal > 0)
        {
            animatingNumberCount++;

            crystalAnim.StartAnimation(result.previous_crystal, result.current_crystal, new AnimNumber.OnFinishAnimation(OnFinishAnimatingNumber));
        }

        if (EventManager.Instance.IsInEventArea && result.Point > 0)
        {
            animatingNumberCount++;

            candyAnim.StartAnimation(result.previous_point, result.current_point, new AnimNumber.OnFinishAnimation(OnFinishAnimatingNumber));
        }

        if (animatingNumberCount == 0)
        {
            AnimatingMonsterExp();
        }
    }

    private void OnFinishAnimatingNumber()
    {
        // Only the counter that brings the count to zero starts the EXP stage.
        if (--animatingNumberCount == 0)
        {
            AnimatingMonsterExp();
        }
    }

    private void AnimatingMonsterExp()
    {
        // The pending count equals the number of non-null monsters; for example, [a, null, b]
        // gives 2.
        monstersLevelupCount = 0;

        if (result.monsters != null && result.monsters.Length > 0)
        {
            monstersLevelupCount = result.monsters.Length;
            foreach (var monster in result.monsters)
            {
                if (monster == null)
                    monstersLevelupCount--;
            }
        }

        if (monstersLevelupCount > 0)
        {
            int count = 0;
            foreach (var monster in result.monsters)
            {
                if (monster == null)
                    continue;
                
                GameObject myMonster = myMonsters[count];

                GameObject gauge = myMonster.transform.FindChild("EXP").gameObject;
                // Renaming the gauge to its slot index lets OnFinishAnimatingExp, which receives
                // only the gauge object, find the monster and its sound.
                gauge.name = count.ToString();

                UIGaugeBar gaugeBar = gauge.GetComponent<UIGaugeBar>();

                // When EXP changed, the gauge animates from the previous to the current percent
                // across the level difference, with a looping sound. When it did not change, the
                // gauge jumps to the final value and counts as finished at once.
                if (monster.ExpChanged)
                {
                    int levelChanged = monster.current_level.level - monster.previous_level.level;

                    gaugeBar.SetValueAnimation(
                        monster.previous_level.ExpPercent, 
                        monster.current_level.ExpPercent, 
                        levelChanged,
                        new UIGaugeBar.OnFinishCallback(OnFinishAnimatingExp)
                    );

                    AudioSource source = SoundManager.Instance.Play(gaugeIncreaseClip, true, 0.4f);
                    gaugeClipSources.Add(gauge.name, source);
                }
                else
                {
                    gaugeBar.SetValue(monster.current_level.ExpPercent);
                    OnFinishMonsterLevelupAnimation();
                }

                count++;
            }
        }
        else
        {
            // With no non-null monsters the counter goes from 0 to -1, which still passes the <= 0
            // check and ends the chain.
            OnFinishMonsterLevelupAnimation();
        }
    }

    private void OnFinishAnimatingExp(GameObject go)
    {
        // Stops and removes the stored looping sound for this slot, if one exists.
        if (gaugeClipSources.ContainsKey(go.name))
        {
            AudioSource source = gaugeClipSources[go.name];

            if (source != null)
                source.Stop();

            gaugeClipSources.Remove(go.name);
        }

        // The index parsed from the name counts only non-null entries of result.monsters, so it
        // matches the slot.
        int index = int.Parse(go.name);

        MonsterStats monster = null;
        // Counts down the parsed index over the non-null monsters to recover the monster this slot
        // was filled with.
        foreach (var candidate in result.monsters)
        {
            if (candidate == null)
                continue;
            if (index-- == 0)
            {
                monster = candidate;
                break;
            }
        }
        int levelChanged = monster.current_level.level - monster.previous_level.level;
        
        // A level gain plays the level-up effect, and its finish is counted later when the tween
        // ends; otherwise the monster counts as finished now.
        if (levelChanged > 0)
        {
            AnimatingMonsterLevelup(go.transform.parent.gameObject, monster);

            // If the monster was dead at its previous level, its icon texture switches to the
            // transparent colour shader once it levels up.
            if (monster.previous_level.IsMonstersDead)
            {
                GameObject monsterObj = go.transform.parent.gameObject;
                GameObject monsterIcon = monsterObj.transform.FindChild("Icon").gameObject;

                UITexture myTexture = monsterIcon.GetComponent<UITexture>();
                myTexture.shader = GUIHelper.GetTransparentColorShader();
            }
        }
        else
        {
            OnFinishMonsterLevelupAnimation();
        }
    }

    private void AnimatingMonsterLevelup(GameObject monsterObj, MonsterStats monster)
    {
        GameObject effect = NGUITools.AddChild(monsterObj, monsterLevelUpPrefab);
        effect.transform.localPosition = new Vector3(0f, 0f, -100f);

        GameObject pannel = effect.transform.FindChild("text_panel").gameObject;
        GameObject pannelLevel = pannel.transform.FindChild("number").gameObject;

        UILabel lblLevel = pannelLevel.GetComponent<UILabel>();
        lblLevel.text = monster.current_level.level.ToString();

        TweenAlpha tween = pannelLevel.GetComponent<TweenAlpha>();
        // When the TweenAlpha on the level number ends, it sends OnFinishAnimatingLevel to this
        // popup by method name, so renaming that method breaks the count.
        tween.callWhenFinished = "OnFinishAnimatingLevel";
        tween.eventReceiver = gameObject;

        SoundManager.Instance.Play(levelUpClip, false);
    }

    private void OnFinishAnimatingLevel()
    {
        OnFinishMonsterLevelupAnimation();
    }

    /// <summary>
    /// Reaching zero or below ends the chain: ready is set and the popup hides after one second.
    /// </summary>
    private void OnFinishMonsterLevelupAnimation()
    {
        monstersLevelupCount--;

        if (monstersLevelupCount <= 0)
        {
            ready = true;
            StartCoroutine(AutoHide(delay: 1f));
        }
    }
}
