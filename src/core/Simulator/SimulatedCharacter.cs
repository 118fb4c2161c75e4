/*
 * Upgrades a character for the simulator, logging the target level (current level plus one) before
 * calling the character's own upgrade.
 */
using UnityEngine;

namespace SoltaVex.Simulator
{
    public static class SimulatedCharacter
    {
        public static void Upgrade(Character character)
        {
            ReportBuilder.instance.AddEntry("UPGRADE character " + character.GetDisplayName() + " to " + (character.level + 1));
            character.Upgrade();
        }
    }
}
