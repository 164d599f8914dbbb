/*
 * Keeps running statistics for a player: distance, jumps, deaths, damage, oxygen, radiation, play
 * time, bots and blocks placed or removed by hand or by bot. They are held in public fields that
 * other code reads directly. Each Add, Log or Count method adds to one counter. The ceiling and
 * wall timers first check PlayerOne's orientation. BlocksRemoved also keeps a count for each block
 * type and may show the Endurium or Forge tutorial.
 */
namespace SpaceMiner.Statistics
{
    using SpaceMiner.GameObjects;

    using Prilerel;

    using ZalbeTo;

    public class PlayerLogger
    {
        public float MetersWalked;

        public int TimesJumped;

        public float FurthestDistanceTravelled;

        public int TotalDeaths;

        public float HealthLost;

        public float OxygenUsed;

        public float RadsReceived;

        public int TotalBlocksRemoved;

        public int TotalBlocksAdded;

        public int TotalBlocksBotRemoved;

        public int TotalBlocksBotAdded;

        public int TotalBotsAdded;

        public double TotalTime;

        public double SessionTime;

        public double TimeSpentOnCeiling;

        public double TimeSpentOnWall;

        /// <summary>
        /// Indexed by the voxel type cast to a byte, so 256 slots cover every possible byte value.
        /// </summary>
        public int[] BlockTypesRemoved = new int[256];

        public int[] BlockTypesAdded = new int[256];

        public int[] BlockTypesBotRemoved = new int[256];

        public int[] BlockTypesBotAdded = new int[256];

        public int AliensKilled;

        public PlayerLogger()
        {

        }

        public void AddKill()
        {
            AliensKilled++;
            
        }

        public void AddTotalTime(double time)
        {
            TotalTime += time;
        }

        public void AddSessionTime(double time)
        {
            SessionTime += time;
        }

        public void AddCeilingTime(double time)
        {
            // Counts as ceiling time only when PlayerOne's personal down vector has Y exactly 1,
            // whichever logger instance is called.
            if (Player.PlayerOne.PlayerController.PersonalDown.Y == 1)
            {
                TimeSpentOnCeiling += time;
            }
        }

        public void AddWallTime(double time)
        {
            // Y exactly 0 counts as wall time; any other Y adds to neither the wall nor the
            // ceiling timer.
            if (Player.PlayerOne.PlayerController.PersonalDown.Y == 0)
            {
                TimeSpentOnWall += time;
            }
        }

        public void AddMetersWalked(float Distance)
        {
            MetersWalked += Distance;
        }

        public void CountBots() // adds bots
        {
            TotalBotsAdded += 1;
        }

        public void CountJumps()
        {
            TimesJumped += 1;
        }

        public void DiedAgain()
        {
            TotalDeaths += 1;
        }

        public void LogDamage(float Damage)
        {
            HealthLost += Damage;
        }

        public void AddOxygen(float Oxygen)
        {
            OxygenUsed += Oxygen;
        }

        public void LogRads(float Rads)
        {
            // Only positive amounts are added; zero or negative values leave the total unchanged.
            if (Rads > 0)
            {
                RadsReceived += Rads;
            }
        }

        public void BlocksRemoved(VoxelType block)
        {
            BlockTypesRemoved[(byte)block]++;

            TotalBlocksRemoved++;

            if (block == VoxelType.ENDURIUM_ORE_LOW || block == VoxelType.ENDURIUM_ORE_HIGH)
            {
                GameWorld.ShowTutorial(TutorialTypes.Endurium);
            }

            // Reads PlayerOne's logger, so from the fourth copper ore removed onward the Forge
            // tutorial is shown if tutorial slot 3 was already shown or the gameplay clock is past
            // 22:00.
            if (GameObjects.Player.PlayerOne.Logger.BlockTypesRemoved[(int)VoxelType.COPPER_ORE] > 3)
            {
                if (GameWorld.GAMEWORLD.tutorials.Shown[3] || GameWorld.GAMEWORLD.gameplayTime.TimeOfDay.TotalHours > 22)
                {
                    GameWorld.ShowTutorial(TutorialTypes.Forge);
                }
            }
        }

        public void BlocksAdded(VoxelType block)
        {
            BlockTypesAdded[(byte)block]++;

            TotalBlocksAdded++;
        }

        public void BlocksBotRemoved()
        {
            TotalBlocksBotRemoved++;
        }

        public void BlocksBotAdded()
        {
            TotalBlocksBotAdded++;
        }
    }
}
