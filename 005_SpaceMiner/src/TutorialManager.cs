/*
 * Queues and plays tutorial dialogues, each a TutorialSet of speaker-and-message screens, so that
 * most topics appear only once per game. ShowTutorial builds a set for the requested type, records
 * the type in Shown, appends the set to a first-in-first-out queue and starts its fade. Update
 * then drives only the head of the queue until it reports ShowComplete, and then drops it. The
 * mining and movement topics take several steps: they keep progress fields and finish only after
 * repeated calls see the player's block counts or gravity direction change. A static StopShowing
 * switch, also true in network games, makes ShowTutorial empty the queue instead of adding to it.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SpaceMiner.Screens.Tutorial;
using Prilerel.Network;

namespace SpaceMiner
{
	public class TutorialManager
	{
		/// <summary>
		/// Mining step flags. S1 false means step one (digging) is still open. S2 starts true, so
		/// step two (placing) stays closed until step one completes.
		/// </summary>
		private bool _miningS1 = false;
		private bool _miningS2 = true;
		/// <summary>
		/// int.MaxValue marks that no baseline block count has been recorded yet; once one is set,
		/// progress is measured against it.
		/// </summary>
		private int _miningObjective1 = int.MaxValue;
		private int _miningObjective2 = int.MaxValue;
		/// <summary>
		/// Set once the first grav-boot screens are queued, so later Movement calls only watch for
		/// the gravity change.
		/// </summary>
		private bool _moveFirstStep = false;
		/// <summary>
		/// Indexed by (int)TutorialTypes, so every type passed to ShowTutorial needs a value below
		/// 24.
		/// </summary>
		public bool[] Shown = new bool[24]; // kind of lame that public fields are good here (but hey, this IS a game made in 10 days)
		/// <summary>
		/// Pending sets in show order; only index 0 ever gets updated.
		/// </summary>
		private readonly List<TutorialSet> _queuedSets = new List<TutorialSet>();
		private static bool _stopShowing;

		public static bool StopShowing
		{
			get
			{
				// Reads as true during any network game, whatever was assigned.
				return _stopShowing || PrilerelNetworkHandler.NetworkHandler.IsNetworkGame;
			}
			set
			{
				_stopShowing = value;
			}
		}

		public bool BeganMining { get; set; }

		public void Update(GameTime gameTime)
		{
			// One set at a time. A finished head is removed in this call, and the next set first
			// gets an update on the following call.
			if (_queuedSets.Count > 0 && _queuedSets[0] != null)
			{
				if (_queuedSets[0].ShowComplete)
				{
					_queuedSets.RemoveAt(0);
				}
				else
				{
					_queuedSets[0].Update(gameTime);
				}
			}
		}

		/// <summary>
		/// Runs when gear is equipped. Grav boots raise the Movement tutorial, and body armor with
		/// any jetpack capacity raises the Jetpack one. Both go through GameWorld.ShowTutorial
		/// rather than this instance.
		/// </summary>
		public static void Equipped(SpaceMiner.GameObjects.Gear gear)
		{
			if (gear is SpaceMiner.GameObjects.Items.GravityBoots)
			{
				GameWorld.ShowTutorial(TutorialTypes.Movement);
			}
			else if(gear is SpaceMiner.GameObjects.Items.BodyArmor && (gear as SpaceMiner.GameObjects.Items.BodyArmor).Jetpack > 0.0f)
			{
				GameWorld.ShowTutorial(TutorialTypes.Jetpack);
			}
		}

		/// <summary>
		/// Shows a tutorial on screen. If a tutorial of the same type was shown already, calling this method again will not show the tutorial again.
		/// Using override = true will cause a tutorial to show repeatedly every time this method is called (creating more tutorial sets that stack up in a single game).
		/// </summary>
		/// <remarks>
		/// Some tutorial strings are constructed using SetTutorial... these should still only show once when called repeatedly.
		/// BTW, TutorialTypes.None and .Mining1/.Mining2 override every time it's called by nature of how they are built (anyone should care?).
		/// </remarks>
		/// <param name="type"></param>
		/// <param name="ControllingPlayer"></param>
		public void ShowTutorial(TutorialTypes type, PlayerIndex? ControllingPlayer)
		{
			if (StopShowing)
			{
				// Stopping also discards sets that are already waiting, not just new requests.
				_queuedSets.Clear();
			}
			else
			{
				// trialMode is fixed at false here, so the filter below never returns early, and
				// the TrialIntro case adds no screens.
				bool trialMode = false;

				if (trialMode && type != TutorialTypes.None && type != TutorialTypes.TrialIntro && type != TutorialTypes.SeekShelter && type != TutorialTypes.FlyYouFool && type != TutorialTypes.Air && type != TutorialTypes.Movement)
				{
					return;
				}

				// Stays null when a case queues nothing. Otherwise it refers to the last set built
				// in this call, which is the only one faded at the end.
				TutorialSet set = null;

				switch (type)
				{
					case TutorialTypes.Helmet:
						// Pattern used by most cases: Shown is set in the same branch that queues
						// the set. Any later call with this type then finds it true, leaves set
						// null and queues nothing.
						if (!Shown[(int)type])
						{
							set = new TutorialSet(ControllingPlayer, type);
							set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Helmet01, set));
							set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Helmet02, set));
							_queuedSets.Add(set);
							Shown[(int)type] = true;
						}
						break;

					case TutorialTypes.Jetpack:
						if (!Shown[(int)type])
						{
							set = new TutorialSet(ControllingPlayer, type);
							set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Jetpack01, set));
							set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Jetpack02, set));
							set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Jetpack03, set));
							set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Jetpack04, set));
							_queuedSets.Add(set);
							Shown[(int)type] = true;
						}
						break;

					case TutorialTypes.Doors:
						if (!Shown[(int)type])
						{
							set = new TutorialSet(ControllingPlayer, type);
							set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Doors01, set));
							set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Doors02, set));
							set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Doors03, set));
							set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Doors04, set));
							set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Doors05, set));
							set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Doors06, set));
							set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Doors07, set));
							_queuedSets.Add(set);
							Shown[(int)type] = true;
						}
						break;
					case TutorialTypes.FirstLoad:
						if (!Shown[(int)type])
						{
							set = new TutorialSet(ControllingPlayer, type);
							set.TutorialScreens.Add(new TutorialScreen("??Female voice??", TutorialMessages.FirstLoad01, set));
							set.TutorialScreens.Add(new TutorialScreen("??Female voice??", TutorialMessages.FirstLoad02, set));
							set.TutorialScreens.Add(new TutorialScreen("DAI-SE?", TutorialMessages.FirstLoad03, set));
							set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.FirstLoad04, set));
							set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.FirstLoad05, set));
							set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.FirstLoad06, set));
							_queuedSets.Add(set);
							Shown[(int)type] = true;
						}
						break;

					case TutorialTypes.TrialIntro:
						if (!Shown[(int)type])
						{
							set = new TutorialSet(ControllingPlayer, type);
							// With trialMode false no screens are added, yet the set is still
							// queued and the type is marked shown.
							if (trialMode)
							{
								set.TutorialScreens.Add(new TutorialScreen("Corvid Forge Games", "Welcome to NorriRa! This is our fourth update, and mobs are coming next. The following is a truncated tutorial just to get you playing fast.", set));
								set.TutorialScreens.Add(new TutorialScreen("Corvid Forge Games", "Pull the LT to Build or Use, RT to Dig. Y will bring up your Inventory, and from there LT or RT to get to your Forge where you can craft. Back out in the main HUD, use the D-Pad to select special gear (lower left corner), and then use B to activate it.", set));
								set.TutorialScreens.Add(new TutorialScreen("Corvid Forge Games", "Activating the Grav Boots lets you use the D-Pad to rotate your gravity when near a wall. With the suit activated, click and hold the Left Thumbstick to engage the JetPack.", set));
								set.TutorialScreens.Add(new TutorialScreen("Corvid Forge Games", "If you decide to purchase be sure to start a new game in order to experience the full introduction. Good Luck!", set));
							}

							_queuedSets.Add(set);
							Shown[(int)type] = true;
						}
						break;

					case TutorialTypes.FirstAidMed:
						if (!Shown[(int)type])
						{
							set = new TutorialSet(ControllingPlayer, type);
							set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.FirstAidMed01, set));
							set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.FirstAidMed02, set));
							set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.FirstAidMed03, set));
							set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.FirstAidMed04, set));
							set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.FirstAidMed05, set));
							_queuedSets.Add(set);
							Shown[(int)type] = true;
						}
						break;

					case TutorialTypes.FirstAidRad:
						if (!Shown[(int)type])
						{
							set = new TutorialSet(ControllingPlayer, type);
							set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.FirstAidRad01, set));
							set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.FirstAidRad02, set));
							set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.FirstAidRad03, set));
							set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.FirstAidRad04, set));
							set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.FirstAidRad05, set));
							_queuedSets.Add(set);
							Shown[(int)type] = true;
						}
						break;

					case TutorialTypes.Mining1:
					case TutorialTypes.Mining2: // two step procedure
						// Step one: the first call records TotalBlocksRemoved as the baseline and
						// queues the A screens, and each later call checks progress. Example: with
						// a baseline of 37, a call at 47 removed gives 10, which completes step
						// one and opens step two in the same call.
						if (!_miningS1 && !Shown[(int)TutorialTypes.Mining1])
						{
							if (_miningObjective1 == int.MaxValue)
							{
								BeganMining = true;
								set = new TutorialSet(ControllingPlayer, type);
								set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.MiningObjA01, set));
								set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.MiningObjA02, set));
								set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.MiningObjA03, set));
								set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.MiningObjA04, set));
								set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.MiningObjA05, set));
								set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.MiningObjA06, set));
								// Counts come from player one's logger, whichever player index was
								// passed in.
								_miningObjective1 = GameObjects.Player.PlayerOne.Logger.TotalBlocksRemoved;
								_queuedSets.Add(set);
							}

							// On the call that records the baseline the difference is 0, so
							// completion can only come on a later call.
							if ((GameObjects.Player.PlayerOne.Logger.TotalBlocksRemoved - _miningObjective1) >= 10)
							{
								Shown[(int)TutorialTypes.Mining1] = true;
								_miningS1 = true;
								_miningS2 = false;
							}
						}

						// Step two mirrors step one on TotalBlocksAdded: its first call records
						// the baseline and queues MiningObjB01.
						if (!_miningS2 && !Shown[(int)TutorialTypes.Mining2])
						{
							//This can't really work because multiple tutorials of the same type are queued when used... need to check queue for pending messages (or ignore mining and before placing jw forge)
							if (_miningObjective2 == int.MaxValue)
							{
								set = new TutorialSet(ControllingPlayer, type);
								set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.MiningObjB01, set));
								_miningObjective2 = GameObjects.Player.PlayerOne.Logger.TotalBlocksAdded;
								_queuedSets.Add(set);
							}

							// Fires only on a call where exactly 10 blocks have been added since
							// the baseline. It then queues the closing screens and marks Mining2
							// shown, which ends both steps.
							if ((GameObjects.Player.PlayerOne.Logger.TotalBlocksAdded - _miningObjective2) == 10)
							{
								set = new TutorialSet(ControllingPlayer, type);
								_miningS2 = true;
								set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.MiningObjB02, set));
								set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.MiningObjB03, set));
								Shown[(int)TutorialTypes.Mining2] = true;
								_queuedSets.Add(set);
							}
						}
						break;

					case TutorialTypes.Forge:
						if (!Shown[(int)type])
						{
							set = new TutorialSet(ControllingPlayer, type);
							set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Forge01, set));
							set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Forge02, set));
							_queuedSets.Add(set);
							Shown[(int)type] = true;
						}
						break;

					case TutorialTypes.BuildShelter:
						if (!Shown[(int)type])
						{
							set = new TutorialSet(ControllingPlayer, type);
							set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.BuildShelter01, set));
							set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.BuildShelter02, set));
							set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.BuildShelter03, set));
							set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.BuildShelter04, set));
							_queuedSets.Add(set);
							Shown[(int)type] = true;
						}
						break;

					case TutorialTypes.SeekShelter:
						if (!Shown[(int)type])
						{
							set = new TutorialSet(ControllingPlayer, type);
							set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.SeekShelter01, set));
							set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.SeekShelter02, set));
							set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.SeekShelter03, set));
							_queuedSets.Add(set);
							Shown[(int)type] = true;
						}
						break;

					case TutorialTypes.FlyYouFool:
						if (!Shown[(int)type])
						{
							set = new TutorialSet(ControllingPlayer, type);
							set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.FlyYouFool01, set));
							set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.FlyYouFool02, set));
							set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.FlyYouFool03, set));
							_queuedSets.Add(set);
							Shown[(int)type] = true;
						}
						break;

					case TutorialTypes.Air:
						if (!Shown[(int)type])
						{
							set = new TutorialSet(ControllingPlayer, type);
							set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Air01, set));
							set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Air02, set));
							set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Air03, set));
							Shown[(int)type] = true;
							_queuedSets.Add(set);
						}
						break;

					case TutorialTypes.FirstSunRise:
						if (!Shown[(int)type])
						{
							set = new TutorialSet(ControllingPlayer, type);
							set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.FirstSunrise, set));
							Shown[(int)type] = true;
							_queuedSets.Add(set);
						}
						break;

					case TutorialTypes.Centriforge:
						if (!Shown[(int)type])
						{
							set = new TutorialSet(ControllingPlayer, type);
							set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.CentriForge01, set));
							set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.CentriForge02, set));
							Shown[(int)type] = true;
							_queuedSets.Add(set);
						}
						break;

					case TutorialTypes.Movement:
						if (!Shown[(int)type])
						{
							// The first call queues the four grav-boot screens. Shown stays false,
							// so later calls keep checking for the follow-up.
							if (!_moveFirstStep)
							{
								set = new TutorialSet(ControllingPlayer, type);
								set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.GravBoots01, set));
								set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.GravBoots02, set));
								set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.GravBoots03, set));
								set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.GravBoots04, set));
								_moveFirstStep = true;
								_queuedSets.Add(set);
							}

							// A PersonalDown.Y other than -1 means the player's down is no longer
							// plain -Y, which queues the last screen and marks Movement shown. If
							// this already holds on the first call, both sets queue in that one
							// call and only the second is faded.
							if (_moveFirstStep && GameObjects.Player.PlayerOne.PlayerController.PersonalDown.Y != -1)
							{
								set = new TutorialSet(ControllingPlayer, type);
								set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.GravBoots05, set));
								Shown[(int)type] = true;
								_queuedSets.Add(set);
							}
						}
						break;

					case TutorialTypes.Crafting:
						if (!Shown[(int)type])
						{
							set = new TutorialSet(ControllingPlayer, type);
							set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Crafting01, set));
							set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Crafting02, set));
							set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Crafting03, set));
							Shown[(int)type] = true;
							_queuedSets.Add(set);
						}
						break;

					case TutorialTypes.Inventory:
						if (!Shown[(int)type])
						{
							set = new TutorialSet(ControllingPlayer, type);
							set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Inventory01, set));
							set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Inventory02, set));
							set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Inventory03, set));
							_queuedSets.Add(set);
							Shown[(int)type] = true;
						}
						break;

					case TutorialTypes.Bots:
						if (!Shown[(int)type])
						{
							set = new TutorialSet(ControllingPlayer, type);
							set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Bot01, set));
							set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Bot02, set));
							Shown[(int)type] = true;
							_queuedSets.Add(set);
						}
						break;

					case TutorialTypes.Trial:
						if (!Shown[(int)type])
						{
							set = new TutorialSet(ControllingPlayer, type);
							set.TutorialScreens.Add(new TutorialScreen("Daisy", "Hang on a minute. If we are going to succeed, you need to be completely invested in this. No half measures. If you think you're up to it then press start on your controller, buy the full version, and let's get this adventure started.", set));
							Shown[(int)type] = true;
							_queuedSets.Add(set);
						}
						break;

					case TutorialTypes.Energy:
						if (!Shown[(int)type])
						{
							set = new TutorialSet(ControllingPlayer, type);
							set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Energy01, set));
							set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Energy02, set));
							set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Energy03, set));
							set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Energy04, set));
							set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Energy05, set));
							Shown[(int)type] = true;
							_queuedSets.Add(set);
						}
						break;

					case TutorialTypes.Endurium:
						if (!Shown[(int)type])
						{
							set = new TutorialSet(ControllingPlayer, type);
							set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Endurium01, set));
							Shown[(int)type] = true;
							_queuedSets.Add(set);
						}
						break;

					case TutorialTypes.RepairReclaim:
						if (!Shown[(int)type])
						{
							set = new TutorialSet(ControllingPlayer, type);
							set.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Reclaim01, set));
							Shown[(int)type] = true;
							_queuedSets.Add(set);
						}
						break;
				}

				// Starts the fade for the set held in set; null means this call queued nothing
				// new.
				if (set != null)
					set.SetFade();
			}
		}
	}
}
