/*
 * Carries a report that a player's bullet hit a mob, as a NetworkMessage with code
 * WeaponFire_Hit_Mob. PackMessage and UnPackMessage must write and read in the same order: bullet
 * type, firing player ID, mob ID, then damage.
 */
using Microsoft.Xna.Framework;

using Prilerel;
using Prilerel.Network;
using Prilerel.Primitive;

using SpaceMiner.GameObjects.Bullets;

namespace SpaceMiner.Networking.NetMessages
{
  public class Message_FireHit_Mob
  {
    public int FiringPlayerID;
    public int HitMobID;
    public byte Damage;
    public Bullet.BulletType BulletType;

    public static NetworkMessage PackMessage(int firingPlayerID, int hitMobID, Bullet.BulletType type, byte damage)
    {
      // Seven bytes: bullet type, four-byte player ID, mob ID and damage.
      Prilerel.IO.DynamicCustomBinaryBuffer buffer = new Prilerel.IO.DynamicCustomBinaryBuffer(7);

      buffer.Write((byte)type);
      buffer.Write(firingPlayerID);
      // Only the low 8 bits of the mob ID are written, so ID 300 arrives as 44.
      buffer.Write((byte)hitMobID);
      buffer.Write(damage);

      return new NetworkMessage
      {
        Buffer = buffer,
        Code = NetCode.WeaponFire_Hit_Mob,
        Gamer_To = null
      };
    }

    public static Message_FireHit_Mob UnPackMessage(NetworkMessage msg)
    {
      Prilerel.IO.DynamicCustomBinaryBuffer buffer = msg.Buffer;

      byte type = buffer.ReadByte();
      int firingPlayerID = buffer.ReadInt32();
      int hitMobID = buffer.ReadByte();
      byte damage = buffer.ReadByte();

      return new Message_FireHit_Mob()
      {
        BulletType = (Bullet.BulletType)type,
        FiringPlayerID = firingPlayerID,
        HitMobID = hitMobID,
        Damage = damage
      };
    }
  }
}
