/*
 * Plain data for one bot script step: an action kind, its direction and voxel type. It also has
 * optional condition fields and two links to follow-up actions, so steps can form a tree.
 */
namespace SpaceMiner.GameObjects.BotScripts
{
  public class BotAction
  {
    public enum BotActions { Move, Check, Dig, Build, TurnRight, TurnLeft, }
    public enum BotDirections { Forward, Up, Down, Backward, }

    public bool conditionalEmpty = false;
    public BotDirections conditionalDirection = BotDirections.Forward;
    public bool hasCondition = false;

    public BotActions action = BotActions.Move;
    public BotDirections actionDirection = BotDirections.Forward;
    public VoxelTypeItem actionVoxel = null;

    public BotAction conditionTrueAction = null;
    public BotAction conditionFalseAction = null;
  }
}
