/*
 * Item container with slot indexes, lookup by name, and add or remove operations that report
 * success.
 */
namespace SpaceMiner.GameObjects
{
    public interface IStorage
    {
        bool CanAdd( BaseItem item );
        bool Add( BaseItem item );
        BaseItem Add( BaseItem item, int index );
        BaseItem ItemAt( int index );
        bool Remove( BaseItem item );
        BaseItem GetItem( string name );
        int Size { get; }
    }
}
