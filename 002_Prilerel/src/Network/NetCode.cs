namespace Prilerel.Network {
	/// <summary>
	/// What a message is. It travels as one byte, so the numbers are fixed and must be the same on every peer.
	/// Codes marked "engine" are made by the handler for session events, never sent by game code.
	/// </summary>
	public enum NetCode : byte {
		// join sync: the joiner asks, the host answers with the seven parts the joiner waits for
		SyncRequest = 0,
		PlayerFullUpdate = 1,
		WorldInfo = 2,
		SyncWorldItems = 3,
		BiomeTypeLog = 4,
		SyncUniqueID = 5,
		VLockChangeLog = 6,
		UpdateGameSettings = 7,
		HostAutoSaves = 8,
		ClientQuit = 9,
		ClientReset = 10,
		// dropped items
		DropItem_Drop = 11,
		DropItem_PickUp = 12,
		DropItem_ACK = 13,
		DropItem_Rewind = 14,
		DropItem_Delete = 15,
		TerrainGen_NotifyClient = 16,
		TerrainGen_NotifyHost = 17,
		// voxels
		RemoveVoxel = 18,
		RemoveVoxel_ACK = 19,
		RemoveVoxel_REWIND = 20,
		SetVoxel = 21,
		SetVoxel_ACK = 22,
		SetVoxel_REWIND = 23,
		PlayerUpdate = 24,
		DoorOperation = 25,
		DoorInteraction = 26,
		BotPosition = 27,
		BotRotation = 28,
		SetTimeOfDay = 29,
		// mobs
		MobSpawnRequest = 30,
		MobSpawn = 31,
		MobRelease = 32,
		MobAssign = 33,
		MobUpdate = 34,
		MobHitPlayer = 35,
		// weapons
		WeaponFire_Once = 36,
		WeaponFire_Begin = 37,
		WeaponFire_Stop = 38,
		WeaponFire_Hit_Mob = 39,
		FireHit_Player = 40,
		ObserveSet = 41,
		// engine: a text for the HUD in Object, session lost, a peer left (Gamer_From), hosting began
		Message = 42,
		Reset = 43,
		PlayerDisconnected = 44,
		GameStarted = 45,
	}
}
