/*
 * Base for states that play and apply an ability against a target that subclasses supply. On entry
 * it checks range, reservation and tile centring; if any check fails the subclass pushes a
 * closing-distance state on top, otherwise the start animation begins. Each tick the unit faces
 * the target and waitTime counts down from the ability's perform time. At zero the costs are paid,
 * the effects are applied and the state is removed, either at once or through the combatant
 * script's animation-finished callback when the ability has a trigger animation.
 */
using UnityEngine;

public abstract class CombatUnitStateUseAbilityBase : CombatUnitState {
    protected AbilityType ability;
    protected float waitTime;

    protected abstract Vector2 TargetPosition { get; }
    protected abstract bool IsInRange { get; }
    protected abstract object AbilityTarget { get; }
    protected abstract void OutOfRange();

    public CombatUnitStateUseAbilityBase(CombatUnit unit, AbilityType ability) : base(unit) {
        this.ability = ability;
    }

    public override void Execute(float deltaTime) {
        waitTime -= deltaTime;
        Unit.CombatantScript.UpdateDirection(TargetPosition);

        if (waitTime <= 0) {
            WaitTimeFinished();
        }
    }

    public override void OnStateEnter(State<CombatUnit> fromState) {
        base.OnStateEnter(fromState);
        StartAbilityProcess();
        // waitTime is set even when the range check failed and a closing-distance state was
        // pushed.
        waitTime = ability.PerformTime;
    }

    public override void OnStateExit(State<CombatUnit> toState) {
        base.OnStateExit(toState);
        Unit.CombatantScript.AbilityEnded(ability);
        Unit.CombatantScript.AbilityTriggerEnded(ability);
    }

    bool CheckRange() {
        // Being in range is not enough: the unit's reservation must equal its current tile and it
        // must be centred on it, so a unit still walking or off its claimed tile is sent through
        // OutOfRange.
        if (!IsInRange || Unit.CombatManager.TileReservations.GetUnitReservation(Unit) != Unit.Combatant.MapPosition || !Unit.Combatant.IsInTileCenter) {
            OutOfRange();
            return false;
        }
        return true;
    }
    void StartAbilityProcess() {
        if (!CheckRange()) {
            return;
        }
        Unit.CombatantScript.AbilityStarted(ability);
        waitTime = ability.PerformTime;
    }

    void WaitTimeFinished() {
        // With a trigger animation, applying effects and ending the state go to
        // onAbilityAnimationFinished; without one both steps run at once, effects first and
        // removal second.
        if (!string.IsNullOrEmpty(ability.TriggerAnimation)) {
            Unit.CombatantScript.onAbilityAnimationFinished = PerformAbility;
            Unit.CombatantScript.AbilityEnded(ability);
            Unit.CombatantScript.AbilityTriggerStarted(ability);
        }
        else {
            PerformAbility(true);
            PerformAbility(false);
        }
    }

    void PerformAbility(bool finishedBefore) {

        if (finishedBefore) {
            // If RemoveCosts reports the costs are gone, effects are skipped and an error notice
            // is shown; the state is still removed by the false call.
            if (ability.RemoveCosts()) {
                ability.ActivateAbilityEffects(Unit, AbilityTarget);
                Unit.AbilityUsed(ability);
            }
            else {
                NotificationCenter.ErrorLog($"Costs for {ability.Name} action no longer available");
            }
        }
        else {
            Unit.StateMachine.RemoveActiveState();
        }
    }
}
