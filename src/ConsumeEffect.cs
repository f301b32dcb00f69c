/*
 * Holds one consumable's effect and applies it to the `Player` found in the scene. `Trigger` looks
 * up a handler by `Action` in a static table built once by the static constructor. The handler
 * then heals the player, adds a timed buff, or adds a currency to `Services.Profile`. `ToString`
 * builds the matching description from the same fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ConsumeEffect
{
    public ConsumeAction Action;
    public int Value;
    public float Duration;
    public CombatStat StatBonus;
    /// <summary>
    /// Maps each action to its handler; filled once in the static constructor before any instance
    /// is used.
    /// </summary>
    private static readonly Dictionary<ConsumeAction, Action<Player, ConsumeEffect>> Actions;

    public void Trigger()
    {
        var player = UnityEngine.Object.FindObjectOfType<Player>();
        // With no player in the scene, or an action with no handler, the call does nothing and
        // throws nothing.
        if( player == null || !Actions.ContainsKey( Action ) )
        {
            return;
        }

        Actions[Action].Invoke( player, this );
    }

    public override string ToString()
    {
        switch( Action )
        {
            case ConsumeAction.InstantHeal:
                return $"Recovers {Value} health";

            case ConsumeAction.AddBonusForDuration:
                // Shows the flat bonus text when `AddedValue` is non-zero, otherwise the increase
                // text.
                string value = StatBonus.AddedValue != 0 ? StatBonus.AddedValueText() : StatBonus.IncreasedValueText();
                // The `###` format prints `Duration` rounded to whole digits, so 12.6 becomes
                // "13".
                return $"Adds {value} for {Duration:###} seconds.";
            case ConsumeAction.InstantEssence:
                return $"Consume to gain {Value} Essence";

            case ConsumeAction.InstantJuice:
                return $"Consume to gain {Value} Space Juice";
            default:
                // `ToString` throws for an unlisted action, whereas `Trigger` silently skips one.
                throw new ArgumentOutOfRangeException();
        }
    }

    static void InstantHeal(Player player, ConsumeEffect effect)
    {
        player.Heal(effect.Value);
        // `?.` skips the Play Games event increment when `Events` is null. The same event ID is
        // then reported to `DebugText`.
        GooglePlayGames.PlayGamesPlatform.Instance.Events?.IncrementEvent(
            "YOUR_CONSUMED_FOODS_EVENT_ID", 1);
        DebugText.ReportEventCount("YOUR_CONSUMED_FOODS_EVENT_ID");
    }

    static void InstantEssence( Player player, ConsumeEffect effect )
    {
        Services.Profile.AddEssence(effect.Value);

    }

    static void InstantJuice( Player player, ConsumeEffect effect )
    {
        Services.Profile.AddSpaceJuice(effect.Value);

    }

    static void AddBonusForDuration(Player player, ConsumeEffect effect)
    {
        player.AddBuff(effect.StatBonus, effect.Duration);
        GooglePlayGames.PlayGamesPlatform.Instance.Events?.IncrementEvent(
            "YOUR_CONSUMED_BUFF_FOODS_EVENT_ID", 1);
        DebugText.ReportEventCount("YOUR_CONSUMED_BUFF_FOODS_EVENT_ID");
    }

    /// <summary>
    /// Runs once before the first use of the class, so `Actions` is ready for every `Trigger` call.
    /// </summary>
    static ConsumeEffect()
    {
        Actions = new Dictionary<ConsumeAction, Action<Player, ConsumeEffect>>
        {
            { ConsumeAction.InstantHeal, InstantHeal },
            { ConsumeAction.AddBonusForDuration, AddBonusForDuration },
            { ConsumeAction.InstantEssence, InstantEssence },
            { ConsumeAction.InstantJuice, InstantJuice },

        };
    }
}
