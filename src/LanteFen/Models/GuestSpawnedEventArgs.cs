using System;

namespace LanteFen.Models {
    /// <summary>
    /// Guest spawned event args.
    /// </summary>
    public class GuestSpawnedEventArgs : EventArgs {
        /// <summary>
        /// Initializes a new instance of the GuestSpawnedEventArgs class.
        /// </summary>
        public GuestSpawnedEventArgs() {
            
        }
        
        /// <summary>
        /// Gets or sets the tier.
        /// </summary>
        /// <value>The tier.</value>
    	public int Tier{get;set;}
	}
}
