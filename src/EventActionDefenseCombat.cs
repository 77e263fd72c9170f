/*
 * Starts a base defense: the configured formula, times the attack-difficulty effect multiplier,
 * sets the enemy difficulty, and awareness is reset as soon as the action runs. LaunchBaseDefense
 * pauses time and captures clicks and keys, then shows an "Attacked!" popup whose callback opens
 * the defense panel, with every base survivor eligible. Only confirming in that panel resumes
 * time, releases the input and starts combat with the generated groups, so the game stays paused
 * and captured until then.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[EventStepActionType("defensecombat")]
public class EventActionDefenseCombat : EventStepAction {

    private string difficultyFormula;

    public EventActionDefenseCombat(EventStep eventStep, ConfigEntity config) : base(eventStep, config) {
        this.difficultyFormula = config.GetValue(ConfigConstants.PropertyDifficulty);
    }

    public override void PerformAction(RandomEvent randomEvent) {
        LaunchBaseDefense(EnemyGenerator.GetEnemiesForDifficulty(FormulaUtils.CalculateFormula(difficultyFormula) * GameState.Instance.effectManager.GetMultiplier(ConfigConstants.EffectAttackDifficulty)), randomEvent);
        GameState.Instance.awareness.ResetAwareness();
    }

    public static void LaunchBaseDefense(List<IEnumerable<string>> enemies, RandomEvent randomEvent) {
        System.Action launchDefense = () => {
            GameManager.Instance.TimeManager.Unpause();
            GameManager.Instance.InputManager.ReleaseKeys();
            GameManager.Instance.PanelManager.ReleaseClicks();
            GameManager.Instance.InitiateDefenseCombat(GameState.Instance.regions.BaseRegion, enemies);
        };

        System.Action openDefensePanel = () => {
            GameManager.Instance.PanelManager.OpenDefenseLaunch(GameState.Instance.regions.BaseRegion.survivors, launchDefense, item => true, "Defense Preparations");
        };

        GameManager.Instance.TimeManager.Pause();
        GameManager.Instance.PanelManager.InterceptClicks();
        GameManager.Instance.InputManager.InterceptKeys();
        
        NotificationCenter.PopRandomEvent("Attacked!", TextConstants.AttackedMessage, MapPosition.Position(3, 10), true, "event_baseattack", null, openDefensePanel);
    }
}
