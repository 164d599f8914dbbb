/*
 * Keeps the list of power-grid items and links each relay to the power supplies in its range, so
 * that every frame it can total the power reaching the player. Add and Remove keep those links in
 * step with the list: a new relay picks up the supplies in its range, and a new supply attaches to
 * every relay that reaches it. Update marks supplies and relays within the player's range, gathers
 * the supplies reached directly or through a reached relay, sums their output and lets the player
 * consume it. Other members find containment units by the player's UniqueId, and ResetItemIDs_Host
 * renumbers network ids by host.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SpaceMiner.GameObjects.Items;
using Prilerel.GameObjects;

namespace SpaceMiner.GameObjects
{
    public class PowerGrid
    {
        /// <summary>
        /// Add rejects duplicates, so each item appears at most once.
        /// </summary>
        readonly List<GridItem> _gridItems = new List<GridItem>();

	    /// <summary>
	    /// Keyed by NetworkId and cleared at the start of each Update, so a supply reached both
	    /// directly and through a relay is counted once.
	    /// </summary>
	    private Dictionary<int,GridItem> _connectedPowerSupplies = new Dictionary<int,GridItem>(100);
	    /// <summary>
	    /// Scratch list that SetRelaysInRange rebuilds on each call.
	    /// </summary>
	    private List<Relay> _relaysInRange = new List<Relay>(40);

		/// <summary>
		/// The top bits of NetworkId (the value shifted right by 24) name a host. Items of other
		/// hosts keep those bits and get low parts 1, 2, 3 in list order; items with zero or the
		/// current host's bits get fresh ids from WorldItems. Example with hostId 1: ids 0x02000007
		/// and 0x0200000A become 0x02000001 and 0x02000002.
		/// </summary>
		public void ResetItemIDs_Host(int hostId)
		{
			List<int> _otherhostIDs = new List<int>();

			// get all non zero and not host ids.
			for( int i = 0 ; i < _gridItems.Count ; i++ )
			{
				var tempId = _gridItems[i].NetworkId >> 24;
				if(tempId == 0 || tempId == hostId)
					continue;

				if( _otherhostIDs.Contains(tempId) == false)
				{
					_otherhostIDs.Add(tempId);
				}
			}

			for( int i = 0 ; i < _otherhostIDs.Count ; i++)
			{
				int newIdCount = 1;
				// rewrite origional id
				for (int j = 0; j < _gridItems.Count; j++)
				{
					var tempId = _gridItems[j].NetworkId >> 24;
					if( tempId == _otherhostIDs[i])
					{
						// Example: host 2 and a count of 3 give (2 << 24) + 3 = 0x02000003.
						_gridItems[j].NetworkId = (tempId << 24 )+ newIdCount;
						newIdCount++;
					}
				}
			}

			// write current hosts
			for (int i = 0; i < _gridItems.Count; i++)
			{
				var tempId = _gridItems[i].NetworkId >> 24;
				if (tempId == hostId || tempId == 0)
				{
					_gridItems[i].NetworkId = WorldItems.GetItemNetworkID();
				}
			}
		}

        /// <summary>
        /// Items that are not GridItems, or are already in the grid, are ignored.
        /// </summary>
        public void Add(BaseItem item)
        {
            GridItem gridItem = item as GridItem;
            if (gridItem == null) return;
            if (_gridItems.Contains(gridItem)) return;

            _gridItems.Add(gridItem);

            // Add the items in range.
            Relay r = item as Relay;
            if (r != null)
            {
                // Uses the new relay's InRange as the filter, so the relay gets each existing
                // supply it reaches.
                foreach (GridItem supply in PowerSupplies.Where(gridItem.InRange))
                {
                    r.Add(supply);
                }

            }

            if (gridItem.GridType == GridType.Supply)
            {
                foreach (Relay relay in Relays.Where(x => x.InRange(gridItem)))
                {
                    relay.Add(gridItem);
                }
            }
        }

        /// <summary>
        /// Does nothing unless the item was in the grid. A removed relay drops its own supply links
        /// and stops there. Any other item is taken out of every relay's list.
        /// </summary>
        public void Remove(BaseItem item)
        {
            GridItem gridItem = item as GridItem;
            if (gridItem == null) return;
            if (!_gridItems.Remove(gridItem)) return;
            Relay r = item as Relay;
            if (r != null)
            {
                r.Clear();
                return;
            }
            foreach (Relay relay in Relays)
            {
                relay.Remove(gridItem);
            }
        }

        /// <summary>
        /// Lazy query over the item list, evaluated again on each enumeration.
        /// </summary>
        public IEnumerable<GridItem> PowerSupplies
        {
            get { return _gridItems.Where(x => x.GridType == GridType.Supply); }
        }

        public IEnumerable<Relay> Relays
        {
            get { return _gridItems.OfType<Relay>(); }
        }

        /// <summary>
        /// Returns what is left of this frame's generated power after the player has taken its
        /// share.
        /// </summary>
        public float Update(GameWorld world,GameTime gameTime)
        {
            Player player = Player.PlayerOne;
            Vector2 position = player.Position.ToVector2();
            _connectedPowerSupplies.Clear();

            // TimeSpan.Milliseconds is the millisecond component of the frame's elapsed time, from
            // 0 to 999.
            int elappsedGameTime = gameTime.ElapsedGameTime.Milliseconds;
            for (int i = 0; i < _gridItems.Count; i++)
            {
                GridItem gridItem = _gridItems[i];
                if (gridItem.GridType == GridType.Supply)
                {
                    gridItem.ConnectedToPlayer = gridItem.InRange(position);
                    if (gridItem.ConnectedToPlayer)
                    {
                        // The indexer overwrites an existing entry, so a supply already collected
                        // is not added twice.
                        _connectedPowerSupplies[gridItem.NetworkId] = gridItem;
                    }
                }

                if (gridItem.GridType == GridType.Relay)
                {
                    // Assumes any item with GridType.Relay is a Relay; if not, r is null and the
                    // next line throws.
                    Relay r = gridItem as Relay;
                    r.ConnectedToPlayer = r.InRange(position);
                    if (r.ConnectedToPlayer)
                    {
                        int count = r.PowerSupplies.Count;
                        for( int s = 0 ; s < count ; s++)
                        {
                            _connectedPowerSupplies[r.PowerSupplies[s].NetworkId] = r.PowerSupplies[s];
                        }
                    }
                }
            }

            float supplyAmt = 0;

            foreach (GridItem connectedPowerSupply in _connectedPowerSupplies.Values)
            {
                supplyAmt += connectedPowerSupply.GeneratePower(elappsedGameTime);
            }
            

            // Consume receives the total by reference, so the value returned is whatever it leaves
            // in supplyAmt.
            player.Consume(ref supplyAmt);

            return supplyAmt;
        }

        public IEnumerable<GridItem> Items
        {
            get
            {
                return _gridItems;
            }
        }

        /// <summary>
        /// Fills _relaysInRange with every relay whose range covers the position.
        /// </summary>
        void SetRelaysInRange(Player player, Vector2 position)
        {
            _relaysInRange.Clear();
            for (int i = 0; i < _gridItems.Count; i++)
            {
                Relay relay = _gridItems[i] as Relay;
                if (relay != null && relay.InRange(position))
                {
                    _relaysInRange.Add(relay);
                }
            }
        }

        /// <summary>
        /// Appends to the caller's list, without clearing it, the player's containment units that
        /// are in range directly or through any relay that is itself in range. The Contains check
        /// only guards the relay path.
        /// </summary>
        public void ContainmentInRange(Player player, List<Containment> containmentList)
        {
            
            Vector2 position = player.Position.ToVector2();

            SetRelaysInRange(player, position);

            for (int i = 0; i < _gridItems.Count; i++)
            {
                Containment containment = _gridItems[i] as Containment;
                if (containment != null && containment.UniqueId == player.UniqueId)
                {
                    if (containment.InRange(position)) containmentList.Add(containment);
                    else
                    {
                        for (int j = 0; j < _relaysInRange.Count; j++)
                        {
                            if (_relaysInRange[j].InRange(containment) && !containmentList.Contains(containment)) 
                                containmentList.Add(containment);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns every containment unit owned by the player, whatever its range; a null player
        /// gives an empty list.
        /// </summary>
        public IEnumerable<Containment> GetContainmentUnits(Player player)
        {
            List<Containment> containmentList = new List<Containment>(10);
            if (player == null) return containmentList;
            for (int i = 0; i < _gridItems.Count; i++)
            {
                Containment containment = _gridItems[i] as Containment;
                if (containment != null && containment.UniqueId == player.UniqueId)
                {
                    containmentList.Add(containment);
                }
            }
            return containmentList;
        }
    }
}
