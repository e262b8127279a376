/*
 * Declares no members; all of its behavior comes from GameCard.
 */
using UnityEngine;

public class CardDefense : GameCard
{
}
