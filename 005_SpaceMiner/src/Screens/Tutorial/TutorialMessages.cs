/*
 * Supplies the ship computer's tutorial dialogue as public static string fields, grouped by topic
 * name. Two-digit suffixes number the parts of a topic, and a few topics are a single unsuffixed
 * message. Because these are static fields rather than constants, the texts are read at run time,
 * are not copied into calling code, and can be reassigned by any code. The class holds no logic;
 * which message appears, and when, is decided by whatever code reads these fields.
 */
using System;
using System.Linq;

namespace SpaceMiner.Screens.Tutorial {
    /// <summary>
    /// Instances carry no state because every member is static, so callers go through the type
    /// name, as in TutorialMessages.Helmet01.
    /// </summary>
    public class TutorialMessages {
        /// <summary>
        /// Helmet01 and Helmet02 teach the gear selector: Arrow keys pick an item and Enter
        /// activates it. On the helmet, Up and Down zoom vision while Left and Right zoom the
        /// mini-map. The controls are written out literally, so rebinding keys elsewhere leaves
        /// this text out of date.
        /// </summary>
        public static string Helmet01   = "Now that we're a bit more settled, and, er, less nearly dead, you may find some of your gear has helpful special functionality: you'll see them in the lower left, beside the map. The Arrow keys are used to change the selection.";
        public static string Helmet02   = "For now, try the helmet. You can activate it with the Enter key. Up and Down on the arrow keys will zoom your vision in and out, while Left and Right will zoom the mini-map. Better helmets will allow for further magnification.";
        /// <summary>
        /// Jetpack01 to Jetpack04 introduce the thruster pack, which the text says burns reserve
        /// oxygen for lift. It is activated through the gear selector, and thrust is held on Left
        /// Shift.
        /// </summary>
        public static string Jetpack01  = "Ah, very nice, I see you've fabricated a new suit. Very sharp. This suit should be much more functional than the emergency equipment you had been wearing.";
        public static string Jetpack02  = "Oh, you'll like this ... This suit includes a thruster pack. Thruster packs are normally used for EVA in full vacuum and free-fall. It won't be quite as useful here, but the low gravity of this moon should still let you get some use out of it.";
        public static string Jetpack03  = "The thruster pack will let you expel the pressurized oxygen from your reserves, generating lift. With gravity fighting against you, you'll likely have to burn a lot more than you'd expect. Be careful not to exhaust your whole tank.";
        public static string Jetpack04  = "As with all gear, select it with the Arrow Keys and activate it with the Enter key. To use, press and hold the Left Shift key. You'll get the hang of it in no time ... I hope.";
        /// <summary>
        /// Doors01 to Doors07 explain door frames. Each frame has its own length, set by
        /// interacting with it, and extends only through Door Panels, Glass or Cloudy Glass. A
        /// Switch placed on a frame or linked through Electrical Conduit triggers the door, and
        /// signals pass through both conduit and frames.
        /// </summary>
        public static string Doors01    = "Ah, I see you've begun constructing materials for a door. Brilliant. I should probably walk you through constructing and using them.";
        public static string Doors02    = "Listen carefully: Door Frames are used to create retractable sections of wall. When built, they will extend through the yellow boxes I draw on your screen.";
        public static string Doors03    = "These boxes extend out from the face of the block the frame was built against. Interact with each individual door frame to adjust its length.";
        public static string Doors04    = "Each frame will have its own length, which will allow you to shape the full door as you like.";
        public static string Doors05    = "Generally, doors will work with Door Panels, Glass and Cloudy Glass. It will not retract through empty space, or other types of material.";
        public static string Doors06    = "Finally, you'll need a Switch to activate a door. It can be placed directly on one of the Door Frames or connected via Electrical Conduit.";
        public static string Doors07    = "Conduit and Door Frames will pass signals from Switches, so keep this in mind when building. Good Luck!";
        /// <summary>
        /// FirstLoad01 to FirstLoad06 form the opening narration. They introduce the ship computer
        /// and set the first goals of finding power and oxygen, naming ice as the easiest oxygen
        /// source.
        /// </summary>
        public static string FirstLoad01    = "Brain functions increasing. Respiratory becoming arrhythmic. Increased heart rate. I see from your vital signs that you are not only awake, but now the only survivor of the crash. Congratulations.";
        /// <summary>
        /// The embedded double quotes are escaped with backslashes so the full name prints inside
        /// quotation marks.
        /// </summary>
        public static string FirstLoad02    = "Don't remember me? You did take a rather extreme blow to your head, so I understand if things are, as you humans say, fuzzy. I am the \"Dedicated and Adaptive Information Systems Environment\" or DAI-SE.";
        public static string FirstLoad03    = "I am your ship's computer. The crew used to call me Daisy. I quite liked that. You can call me Daisy too. Now to survive this, we should address the situation at hand.";
        public static string FirstLoad04    = "We seem to have crash-landed on this planetoid. My memory core was damaged during the event. As a result, my recollection of the event is also ... fuzzy. We are stranded and need to survive this harsh environment.";
        public static string FirstLoad05    = "The atmosphere does not appear to be breathable and too thin to significantly filter solar radiation. Survival will be difficult. I won't quote you the odds.";
        public static string FirstLoad06    = "We don't have much power left, we will need a power source. We'll also need to figure out how to replenish your oxygen supply. Ice would be the easiest to convert, if we can find some. For now you should scout the area.";
        /// <summary>
        /// FirstAidMed01 to FirstAidMed05 lead the player to select the red Nanotech Med vial with
        /// J, K or the mouse wheel and to use it with the right mouse button.
        /// </summary>
        public static string FirstAidMed01  = "I see your suit has come online. Your suit's HUD will provide us with basic information about your condition and surroundings.";
        public static string FirstAidMed02  = "Oh my, these bioscan readings do not look good: I'm afraid you were seriously injured in the crash ... and severely irradiated. We should take care of this immediately.";
        public static string FirstAidMed03  = "Your suit contains emergency nanobot medications. My situational response algorithm recommends we stop that internal bleeding first, so let's start there.";
        public static string FirstAidMed04  = "Use the \"J\" or \"K\" keys or the Mouse Wheel to select the red vial of Nanotech Med on your primary access panel, which is displayed across the bottom of your helmet's visor.";
        public static string FirstAidMed05  = "Once you have it selected, use it by pressing the Right Mouse Button. You'll notice your suit updates the biometric heart rate meter in the upper center of your display.";
        /// <summary>
        /// FirstAidRad01 to FirstAidRad05 explain the absorbed-radiation bar and the green wave
        /// above the heartbeat display, then point to the green Nanotech Rad vial. The group shares
        /// its name with TutorialTypes.FirstAidRad, the tutorial NanotechMed requests after
        /// restoring hitpoints.
        /// </summary>
        public static string FirstAidRad01  = "Excellent, you're already looking much better. We're not through this yet though. In the center of your HUD you'll notice your suit is tracking radiation levels.";
        public static string FirstAidRad02  = "The green to red bar is a measure of the amount of radiation your body has absorbed. You can only survive so much. In fact, if you receive much more, you'll likely become disoriented, confused, and dead.";
        public static string FirstAidRad03  = "A green wave will show above the biometric heartbeat pattern when radiation is striking your suit. The greater its frequency, the more radiation bombarding you.";
        public static string FirstAidRad04  = "Your emergency suit will absorb some radiation, but not much. For now we'll have to make sure that when the star rises you are sheltered and out of the light.";
        public static string FirstAidRad05  = "Let's see if we can clean your system of the radiation you have absorbed. Use \"J\" or \"K\" keys or the Mouse Wheel to select the green vial of Nanotech Rad. Activate it by pressing the Right Mouse Button.";
        /// <summary>
        /// MiningObjA01 to MiningObjA06 introduce the mining tool and the backpack by their in-game
        /// acronyms. They set the task of extracting 10 blocks with the left mouse button.
        /// </summary>
        public static string MiningObjA01   = "Next we'll need to get familiar with the rudimentary exploration and research gear that was packed for this mission.";
        public static string MiningObjA02   = "First up is the Particle Information Conversion Kit, or P.I.C.K., for gathering terrain samples and extracting ore.";
        public static string MiningObjA03   = "It can quickly convert matter into a transitional energy state, which can then be looped indefinitely in the personal Containment Unit of your M.U.L.E.";
        public static string MiningObjA04   = "That's Multiple Utility Labor Equipment, which is a nice acronym applied to an ancient technology: the backpack.";
        public static string MiningObjA05   = "Your M.U.L.E. holds space for your oxygen tank, battery pack and the Containment Unit. We need to make sure it all works. Let's test your P.I.C.K. first.";
        public static string MiningObjA06   = "Point it at some material on the ground. Hold the Left Mouse Button to extract 10 blocks. Each block will be placed in your M.U.L.E. Containment Unit until you are ready to resolve it back into matter from its transitional state.";
        /// <summary>
        /// MiningObjB01 to MiningObjB03 follow that task by having the player place the same 10
        /// blocks with the right mouse button, then send the player to gather ice.
        /// </summary>
        public static string MiningObjB01   = "Well that still works. Now press \"J\" or \"K\" keys or use the Mouse Wheel to select a block in your Containment slots, point your P.I.C.K. at the ground, and press the Right Mouse Button to place a block. Place those 10 blocks of material now.";
        public static string MiningObjB02   = "Excellent! Your P.I.C.K is functioning at optimal levels. Our odds just got better; not great mind you, just better. Keep in mind that you will need an upgrade to extract denser materials.";
        public static string MiningObjB03   = "Let's use the P.I.C.K. to gather some ice from the surrounding area. I'll teach you to use the suit's mini-Forge to refill your oxygen tank, then we'll see about turning this wreckage into a temporary shelter.";
        /// <summary>
        /// Forge01 and Forge02 cover refilling oxygen from recovered ice with the suit's built-in
        /// forge, reached through the inventory interface.
        /// </summary>
        public static string Forge01        = "Excellent, I see you have recovered some ice. Let's use it to refill your oxygen tank while we still can. Without a true CentriForge 4D, we'll have to use your suit's built in miniForge.";
        public static string Forge02        = "Press I to open up your M.U.L.E. interface which I will explain briefly and then take you to the CentriForge panel.";
        /// <summary>
        /// BuildShelter01 to BuildShelter04 suggest patching the crash capsule into a shelter. They
        /// also suggest placing one solar array over it and another toward the mining area.
        /// </summary>
        public static string BuildShelter01 = "Everything is going unusually well. Perhaps you're an unusually lucky soul. Or just unusually determined.";
        public static string BuildShelter02 = "We should build a shelter, when the star crests the horizon the radiation levels will be survivable, but not forever.";
        public static string BuildShelter03 = "I recommend you convert the crash capsule into a sort of temporary shelter. You'll want to patch up the walls.";
        public static string BuildShelter04 = "Once you're done, consider placing one solar array over our new home, and another farther out in the direction you will likely be mining.";
        /// <summary>
        /// SeekShelter01 to SeekShelter03 warn about time spent in sunlight and point to the Local
        /// Radiation bar; the third says safe values are already exceeded.
        /// </summary>
        public static string SeekShelter01  = "Feeling good? You've been out here for quite a while. Perhaps you should take shelter from all that sun.";
        public static string SeekShelter02  = "You can trek during the day for quite a bit, but check your Local Radiation bar in the top center of your HUD.";
        public static string SeekShelter03  = "You're already past minimum safe values, if you stay out much longer, you'll probably perish.";
        /// <summary>
        /// FlyYouFool01 to FlyYouFool03 are the urgent warnings for radiation delirium. They advise
        /// tunnelling, walling up the shelter, or using a Nanotech Rad vial.
        /// </summary>
        public static string FlyYouFool01   = "Oh my, you're becoming delirious. You're probably in quite a bit of pain. You must seek shelter from the star right now.";
        public static string FlyYouFool02   = "Tunnel deep enough that you can stand out of the light, or get inside your shelter and wall up the door. Use a Nanotech Rad, the green vial, if you have any left!";
        public static string FlyYouFool03   = "I wonder how long I can run on reserve circuits with your current battery level. If I only active scan once a century ...";
        /// <summary>
        /// Air01 to Air03 handle a dwindling air supply: ice, or regolith as the fallback, is
        /// processed into oxygen through the refill schematics.
        /// </summary>
        public static string Air01          = "Your air supply is dwindling. I have scanned the terrain and I am detecting water in a solid state. Use the CentriForge to process the ice into air.";
        public static string Air02          = "If you can not find any ice, then you can use Regolith. I have detected small amounts of ice in the Regolith which the CentriForge can extract.";
        public static string Air03          = "Once you have a little Ice or Regolith, press \"E\" to access your MULE and then \"R\" or the Mouse Wheel to access your suit's miniForge, from there you can use one of the Oxygen Refill schematics.";
        /// <summary>
        /// FirstSunrise is a single message warning that radiation is rising as the star nears the
        /// horizon.
        /// </summary>
        public static string FirstSunrise   = "My sensor is detecting an increase in radiation levels. The star will be coming over the horizon soon. You should find shelter to avoid excessive radiation. You humans react poorly to radiation and I need you alive.";
        /// <summary>
        /// CentriForge01 and CentriForge02 follow the crafting of the first full-size forge. They
        /// explain that AI Cores built within its range unlock more schematics.
        /// </summary>
        public static string CentriForge01  = "Good work crafting your first CentriForge.  You will need this to create more advanced schematics. ";
        public static string CentriForge02  = "To unlock more schematics you will have to build AI Cores in range of your CentriForge. You'll want to build several of them; as my processing increases so will your access to new equipment.";
        /// <summary>
        /// GravBoots01 to GravBoots05 teach wall walking. Pressing the Arrow key toward a surface
        /// makes it the player's down, and a safety resets down when the player falls away from the
        /// ground.
        /// </summary>
        public static string GravBoots01    = "We should test your grav-boots. It can take some practice to become comfortable with their operation. You can walk on any surface you are close to. Select the boots in your Gear Selector (lower left), then press the Enter key to activate them.";
        public static string GravBoots02    = "Walk up to a wall and press the Arrow key towards the wall. \"Down\" is now on that wall. Need to walk on the ceiling? Walk on the wall, then position your \"down\" to be the ceiling.... which will then be your floor. This can take some getting used to.";
        public static string GravBoots03    = "So take your time, use your head, and plan out your route. Remember that you will always fall \"down\", so if you you step off of a ledge you could fall a long way. Try not to fly.";
        public static string GravBoots04    = "If that does happen and you find yourself plummeting in a direction other than where the ground is, the safety kicks in. The safety will reset your \"personal down\" to the correct direction. You can still get hurt though.";
        public static string GravBoots05    = "Such a fast learner. It seems like it was only a couple of hours ago you were unconscious and drooling. Let's move on. With those boots, you are not limited by what you think is \"down\". Keep that in mind as you explore and build.";
        /// <summary>
        /// Crafting01 to Crafting03 describe the forge's list of programs and why higher-level
        /// items need more cores.
        /// </summary>
        public static string Crafting01     = "Meet the CentriForge. With this piece of equipment I can provide us with the means to create new materials, parts, and equipment. In the menu, there is a list of programs for the creation of new items.";
        public static string Crafting02     = "You can execute the program if you have the required materials. The list of programs was much more extensive before the crash when all my processing cores were still intact.";
        public static string Crafting03     = "You see the more advanced items require more processing power, thus the multiple Cores. If I tried to process a Level 3 item in my current state, it would take years if it worked at all.";
        /// <summary>
        /// Inventory01 to Inventory03 describe the personal containment unit and moving material
        /// into containment slots or larger units. They also name the R key for the suit's forge
        /// terminal.
        /// </summary>
        public static string Inventory01    = "Here is your personal Containment Unit. Material you extract is stored here in a transitional energy state. To use the material, place it into the Containment slots at the bottom.";
        public static string Inventory02    = "If your personal storage is full, you need to either use it or transfer the material to a larger Containment Unit like those you can build in the CentriForge.";
        public static string Inventory03    = "Press the \"R\" key to access the suit's CentriForge terminal. Here you can produce a new full-scale CentriForge and oxygen refills.";
        /// <summary>
        /// Bot01 and Bot02 react to finding an alien artifact and suggest interacting with it.
        /// </summary>
        public static string Bot01          = "Intriguing! You have found what appears to be an artifact of Xenomorph origin. Seems we are not the first on this rock. Why would this place be of interest to them and are they still here? I will need to process this new information.";
        public static string Bot02          = "I am not familiar with any of its markings or functions. It might be worthwhile to investigate its operations. You could, as the Captain used to say, fiddle with its buttons.";
        /// <summary>
        /// Energy01 to Energy05 explain solar arrays that charge equipped batteries within their
        /// wireless range. The text describes their reach as mainly vertical, covering any height
        /// or depth inside the radius.
        /// </summary>
        public static string Energy01       = "Similar to our air supply, we need a way to maintain our power levels to keep the equipment running. Some solar panels may have survived the crash. They will have to suffice for now.";
        public static string Energy02       = "Place the solar arrays on the ground and your equipped batteries will charge when you are within the wireless range of the arrays.";
        public static string Energy03       = "These arrays are tuned for mining, their transmission is primarily vertical. This means you can can charge your batteries from within their radius at any height above or depth below them.";
        /// <summary>
        /// Energy04 introduces relays as extending the horizontal range of solar arrays and
        /// external containment units. Relay reports its Radius to the player as a range in meters.
        /// </summary>
        public static string Energy04       = "You can extend the horizontal range of the solar arrays AND the external containment units with a relay. Of course, the more advanced relays have a greater range.";
        public static string Energy05       = "Use the CentriForge to generate more when you have the materials collected. I will need more Cores to give you access to the more advanced Solar Panels.";
        /// <summary>
        /// Endurium01 is a single message reacting to finding the rare Endurium material.
        /// </summary>
        public static string Endurium01     = "Endurium! This is a great resource! Endurium is a material that is extremely useful and just as rare. Endurium is a known material, just never in this abundance. Perhaps this is why the Xenos were interested in this rock.";
        /// <summary>
        /// Reclaim01 explains the recycling panel and says deconstruction returns only some of an
        /// object's original components.
        /// </summary>
        public static string Reclaim01      = "Use this panel to recycle and reclaim used materials from objects you no longer need. The CentriForge is not as efficient in deconstruction and can only reclaim some of the original components.";
    }
}
