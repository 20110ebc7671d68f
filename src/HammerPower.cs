/*
 * An active power that clears every tile in the row and column of a chosen tile. UsePower refuses
 * while a modal is open, tiles are selected or no game is running. Otherwise it sets the game's
 * hammer flag, wires the confirm and cancel buttons to HammerTiles and CancelUsePower, and fades
 * the grid. ChangeToHammerTile takes each newly picked tile and keeps selectedHammerTile and
 * tilesToHammer in step. Confirming marks the power used and starts the hammer-and-collapse
 * coroutine. Cancelling clears the highlights and restores the grid. The used flag is set only on
 * confirm, so a cancelled power stays available.
 */
using System.Collections;
using System.Collections.Generic;
using MivoNor.LexicalSage;
using MivoNor.Utils;
using UnityEngine;
using UnityEngine.Events;

public class HammerPower : Power
{
    /// <summary>
    /// Tint for the confirm icon while no tile is chosen, and for the cancel icon while it is
    /// locked in tutorial step 3.
    /// </summary>
    [Header("Confirm/Deny Button Colours")]
    [SerializeField] private Color iconColorUnavailable;


    /// <summary>
    /// The tile the player picked, or null when none is chosen; picking the same tile again clears
    /// it.
    /// </summary>
    private Tile selectedHammerTile;

    [Header("Settings")]
    [SerializeField] private float vanishTileDelay = 1.5f;
    [SerializeField] private Color iconColorNormal = Color.white;

    /// <summary>
    /// The picked tile's whole row and column, including the picked tile, with each tile listed
    /// once.
    /// </summary>
    private List<Tile> tilesToHammer = new List<Tile>();

    public HammerPower()
    {
        powerType = PowerType.HammerPower;
        used = false;
    }

    /// <summary>
    /// Shows hammer options when used power
    /// </summary>
    public override void UsePower()
    {
        if (!used)
        {
            // On refusal, the power button is put back and the method returns without marking the
            // power used.
            if (MonoSingleton<UIManager>.Instance.ScreenManager.HasModalOpen || SaveableSingleton<GameManager>.Instance.Game.SelectedTiles.Count > 0 || !SaveableSingleton<GameManager>.Instance.IsInGame)
            {
                MonoSingleton<UIManager>.Instance.InGameScreen.SetCharacterPowerButtonState(true, true);
                return;
            }

            SaveableSingleton<GameManager>.Instance.IsHammerPowerActive = true;

            MonoSingleton<UIManager>.Instance.PowerUpHelper.InitConfirmCancelButtons(() => { HammerTiles(); }, () => { CancelUsePower(); });
            ShowHammerOptions();
        }
    }

    private void ShowHammerOptions()
    {
        MonoSingleton<UIManager>.Instance.PowerUpHelper.PowerUpAnimator.SetBool("BoolIsHidden", true);

        // Confirm stays disabled until ChangeToHammerTile records a tile.
        MonoSingleton<UIManager>.Instance.PowerUpHelper.ConfirmSwapButton.interactable = false;
        MonoSingleton<UIManager>.Instance.PowerUpHelper.ConfirmSwapIcon.color = iconColorUnavailable;

        // On the active-power tutorial level at step 3, cancel is locked as well, so the player
        // has to hammer; HammerTiles unlocks it again.
        if (SaveableSingleton<GameManager>.Instance.CurrentLevel.LevelNumber == SaveableSingleton<TutorialManager>.Instance.ActivePowerLevelID
                && SaveableSingleton<TutorialManager>.Instance.ActivePowerStep == TutorialActivePower.Step3)
        {
            MonoSingleton<UIManager>.Instance.PowerUpHelper.CancelSwapButton.interactable = false;
            MonoSingleton<UIManager>.Instance.PowerUpHelper.CancelSwapIcon.color = iconColorUnavailable;
        }

        SaveableSingleton<GameManager>.Instance.PowerUpManager.PauseHint();

        // Every tile is faded and deselected here; ChangeToHammerTile later fades in only the
        // chosen cross.
        foreach (Tile tile in MonoSingleton<GridManager>.Instance.AllTiles)
        {
            tile.FadeOut();
            tile.Select(false);
        }
    }

    private void HammerTiles()
    {
        SaveableSingleton<GameManager>.Instance.IsHammerPowerActive = false;

        // The coroutine reads selectedHammerTile and tilesToHammer after several waits and clears
        // them itself, so they must not be reset here.
        StartCoroutine(CR_HammerAndCollapseGrid());

        SaveableSingleton<GameManager>.Instance.PowerUpManager.StopHint();

        MonoSingleton<UIManager>.Instance.PowerUpHelper.PowerUpAnimator.SetBool("BoolIsHidden", false);

        MonoSingleton<UIManager>.Instance.PowerUpHelper.CancelSwapButton.interactable = true;
        MonoSingleton<UIManager>.Instance.PowerUpHelper.CancelSwapIcon.color = iconColorNormal;

        // The power is marked used only at this point, after the player confirmed.
        base.UsePower();
    }

    private IEnumerator CR_HammerAndCollapseGrid()
    {
        yield return StartCoroutine(MonoSingleton<UIManager>.Instance.InGameScreen.CR_MoveOwl(true));

        yield return new WaitForSeconds(0.5f);

        MonoSingleton<UIManager>.Instance.InGameScreen.CanvasGroup.interactable = false;
        // Runs alongside the fixed vanishTileDelay wait below, and that wait alone decides when
        // the tiles explode.
        StartCoroutine(MonoSingleton<UIManager>.Instance.InGameScreen.CR_HoodiniFly(selectedHammerTile.transform));

        yield return new WaitForSeconds(vanishTileDelay);

        // Restores every tile's fade and swap highlight before the hammered tiles explode.
        foreach (Tile tile in MonoSingleton<GridManager>.Instance.AllTiles)
        {
            tile.FadeIn();
            tile.SetSwap(false);
        }

        for (int i = 0; i < tilesToHammer.Count; i++)
        {
            tilesToHammer[i].Explode(true);
            tilesToHammer[i].UseTile();
        }
            
        tilesToHammer.Clear();
        selectedHammerTile = null;

        // Waits out the vanish animation so the grid collapses only after the tiles are gone.
        yield return new WaitForSeconds(SaveableSingleton<GameManager>.Instance.Game.VanishAnimationTime);

        MonoSingleton<GridManager>.Instance.CollapseGrid(false, true);

        MonoSingleton<UIManager>.Instance.InGameScreen.CanvasGroup.interactable = true;

        // On the tutorial level, the tutorial advances to step 4 and the owl is left where it is;
        // on any other level, the owl moves back.
        if (SaveableSingleton<GameManager>.Instance.CurrentLevel.LevelNumber == SaveableSingleton<TutorialManager>.Instance.ActivePowerLevelID
                && SaveableSingleton<TutorialManager>.Instance.ActivePowerStep != TutorialActivePower.Complete)
        {
            SaveableSingleton<TutorialManager>.Instance.ActivePowerStep = TutorialActivePower.Step4;
        }
        else
        {
            yield return StartCoroutine(MonoSingleton<UIManager>.Instance.InGameScreen.CR_MoveOwl(false));
        }
    }

    private void CancelUsePower()
    {
        // used is still false here, because only a confirm sets it, so the button comes back
        // usable.
        MonoSingleton<UIManager>.Instance.InGameScreen.SetCharacterPowerButtonState(true, !used);
            
        SaveableSingleton<GameManager>.Instance.IsHammerPowerActive = false;

        // Swap highlights are cleared only when a tile had been chosen.
        if (selectedHammerTile != null)
        {
            for (int i = 0; i < tilesToHammer.Count; i++)
            {
                tilesToHammer[i].SetSwap(false);
            }

            selectedHammerTile = null;
        }

        MonoSingleton<UIManager>.Instance.PowerUpHelper.PowerUpAnimator.SetBool("BoolIsHidden", false);

        for (int i = 0; i < MonoSingleton<GridManager>.Instance.AllTiles.Count; i++)
        {
            MonoSingleton<GridManager>.Instance.AllTiles[i].FadeIn();
        }

        SaveableSingleton<GameManager>.Instance.PowerUpManager.ResumeHint();
    }

    /// <summary>
    /// Changes hammer tile when new one is selected.
    /// </summary>
    /// <param name="newTile">The new tile being used</param>
    public void ChangeToHammerTile(Tile newTile)
    {
        // Clears the previous cross first, fading its tiles back out, so only the new cross stands
        // out.
        for (int i = 0; i < tilesToHammer.Count; i++)
        {
            tilesToHammer[i].FadeOut();
            tilesToHammer[i].SetSwap(false);
        }

        tilesToHammer.Clear();

        // Picking the already selected tile toggles it off and leaves no tiles marked.
        if (selectedHammerTile != newTile)
        {
            selectedHammerTile = newTile;

            for (int i = 0; i < MonoSingleton<GridManager>.Instance.AllTiles.Count; i++)
            {
                // Example: picking the tile at row 2, column 3 marks all of row 2 and all of
                // column 3. The picked tile itself matches both tests and is in the cross.
                if (MonoSingleton<GridManager>.Instance.AllTiles[i].Column == newTile.Column || MonoSingleton<GridManager>.Instance.AllTiles[i].Row == newTile.Row)
                {
                    if (!tilesToHammer.Contains(MonoSingleton<GridManager>.Instance.AllTiles[i]))
                    {
                        tilesToHammer.Add(MonoSingleton<GridManager>.Instance.AllTiles[i]);
                        MonoSingleton<GridManager>.Instance.AllTiles[i].FadeIn();
                        MonoSingleton<GridManager>.Instance.AllTiles[i].SetSwap(true);
                    }
                }
            }

            newTile.FadeIn();
            newTile.SetSwap(true);
        }
        else
        {
            selectedHammerTile = null;
        }

        // Confirm is usable only while a tile is chosen.
        MonoSingleton<UIManager>.Instance.PowerUpHelper.ConfirmSwapButton.interactable = selectedHammerTile != null;
        MonoSingleton<UIManager>.Instance.PowerUpHelper.ConfirmSwapIcon.color = selectedHammerTile != null ? iconColorNormal : iconColorUnavailable;
    }
}
