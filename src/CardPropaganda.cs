/*
 * Declares no members; Bribe checks for it on the target to raise control.
 */
using UnityEngine;

public class CardPropaganda : GameCard
{
}
