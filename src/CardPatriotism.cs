/*
 * Declares no members; other cards check for it to block anarchy and weaken bribes.
 */
using UnityEngine;

public class CardPatriotism : GameCard
{

}
