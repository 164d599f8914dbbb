/*
 * Runs a sequence of tutorial screens one at a time. Update adds the screen at CurrentIndex to the
 * screen manager once the first player's controller reports OnNeighbor, or a foot voxel that is
 * neither 0 nor water, and exits the screen shown before it. NextScreen moves the index on, and
 * the new screen appears on a later Update. When the index passes the end, or SkipTutorial is
 * called, FinishShow exits the last shown screen and marks the set complete.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using Prilerel;
using Prilerel.Screens;
using ZalbeTo;
using SpaceMiner.GameObjects;

namespace SpaceMiner
{
    public class TutorialSet
    {
        public List<TutorialScreen> TutorialScreens = new List<TutorialScreen>(10);
        public TutorialScreen ScreenToShow;
        public int CurrentIndex;
        /// <summary>
        /// -1 means nothing has been shown yet; comparing it with CurrentIndex keeps each screen
        /// from being added more than once.
        /// </summary>
        public int LastShowIndex = -1;
        public PlayerIndex? ControllingPlayer;
        public bool ShowComplete = false;
        public TutorialTypes Type = TutorialTypes.INGAME;

        public TutorialSet(PlayerIndex? controllingPlayer, TutorialTypes type)
        {
            this.ControllingPlayer = controllingPlayer;
            this.Type = type;
        }

        public void SetFade()
        {
            int size = TutorialScreens.Count;
            if (size == 0)
            {
                return;
            }
            // The first screen gets the transition on and the last the transition off; an empty
            // set is left alone.
            TutorialScreens[0].SetTransitionOn();
            TutorialScreens[size - 1].SetTransitionOff();
        }

        public void Update(GameTime gametime)
        {
            if (CurrentIndex < TutorialScreens.Count)
            {
                if (CurrentIndex != LastShowIndex && !ShowComplete &&
                       Player.PlayerOne != null && Player.PlayerOne.PlayerController != null)
                {
                    if ((Player.PlayerOne.PlayerController.OnNeighbor) ||
                           (Player.PlayerOne.PlayerController.FootVoxel != 0 &&
                              Player.PlayerOne.PlayerController.FootVoxel != VoxelType.WATER))
                    {
                        if (LastShowIndex >= 0 && TutorialScreens[LastShowIndex] != null)
                            TutorialScreens[LastShowIndex].ExitScreen();
                        GlobalHelpers.screenManager.AddScreen(TutorialScreens[CurrentIndex], ControllingPlayer);
                        LastShowIndex = CurrentIndex;    
                    }
                }
            }
            // Runs once, since FinishShow sets ShowComplete, which stops both this branch and any
            // further screen.
            if (CurrentIndex >= TutorialScreens.Count && !ShowComplete)
            {
                FinishShow();
            }
        }

        public void NextScreen()
        {
            CurrentIndex++;
        }

        public void SkipTutorial()
        {
            FinishShow();
        }

        public void FinishShow()
        {
            if (LastShowIndex >= 0 && TutorialScreens[LastShowIndex] != null)
                TutorialScreens[LastShowIndex].ExitScreen();
            ShowComplete = true;
        }
    }
}
