/*
 * A passive power of the SmallBombs type that exposes two inspector-set sizes, a spawn length and
 * a tile size. Using it marks it used and fires a character animation trigger.
 */
using MivoNor.LexicalSage;
using MivoNor.Utils;
using UnityEngine;
using UnityEngine.UI;

public class BombPower : Power
{
    [SerializeField] private int bombSpawnLength = 4;
    [SerializeField] private int bombTileSize = 6;

    public int BombSpawnLength { get { return bombSpawnLength; } }
    public int BombTileSize { get { return bombTileSize; } }

    public BombPower()
    {
        powerType = PowerType.SmallBombs;
        used = false;
    }

    public override void UsePower()
    {
        base.UsePower();
        MonoSingleton<UIManager>.Instance.InGameScreen.CurrentCharacterAnimator.SetTrigger("TrigOwlCaponePower");
    }

    public override bool CanActivelyUse()
    {
        // Always false, so this power never offers an action button.
        return false;
    }
}
