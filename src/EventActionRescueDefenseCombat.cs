/*
 * Starts a rescue defense with the same pause, input capture, popup and defense panel sequence as
 * the base defense action, but it ends in InitiateDefenseRescueCombat. Difficulty comes from the
 * configured formula alone, with no effect multiplier, and awareness is left untouched. The
 * triggering event is passed on to the popup along with the rescue mission title and text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[EventStepActionType("rescuecombat")]
public class EventActionRescueDefenseCombat : EventStepAction {

    private string difficultyFormula;

    public EventActionRescueDefenseCombat(EventStep eventStep, ConfigEntity config) : base(eventStep, config) {
        this.difficultyFormula = config.GetValue(ConfigConstants.PropertyDifficulty);
    }

    public override void PerformAction(RandomEvent randomEvent) {
        LaunchBaseDefense(EnemyGenerator.GetEnemiesForDifficulty(FormulaUtils.CalculateFormula(difficultyFormula)), randomEvent);
    }

    /// <summary>
    /// Time stays paused and clicks and keys stay captured from this call until the player confirms
    /// in the defense panel.
    /// </summary>
    public static void LaunchBaseDefense(List<IEnumerable<string>> enemies, RandomEvent randomEvent) {
        System.Action launchDefense = () => {
            GameManager.Instance.TimeManager.Unpause();
            GameManager.Instance.InputManager.ReleaseKeys();
            GameManager.Instance.PanelManager.ReleaseClicks();
            GameManager.Instance.InitiateDefenseRescueCombat(GameState.Instance.regions.BaseRegion, enemies);
        };

        System.Action openDefensePanel = () => {
            GameManager.Instance.PanelManager.OpenDefenseLaunch(GameState.Instance.regions.BaseRegion.survivors, launchDefense, item => true, "Defense Preparations");
        };
        
        GameManager.Instance.TimeManager.Pause();
        GameManager.Instance.PanelManager.InterceptClicks();
        GameManager.Instance.InputManager.InterceptKeys();
        
        NotificationCenter.PopRandomEvent(TextConstants.RescueDefenseMissionTitle, TextConstants.RescueDefenseMissionText, MapPosition.Position(5, 10), true, "event_baseattack", randomEvent, openDefensePanel);
    }
}
