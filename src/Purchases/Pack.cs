/*
 * Describes a store pack that is configured in the inspector and applies it to the player's shop
 * state. On purchase or restore it grants vehicles, characters and consumable amounts. At startup
 * it re-applies the unlocks of a non-consumable pack from saved flags, and on refund it takes
 * those unlocks back. Grants go through ShopCharacter.Instance and saving goes through GameData.
 * The pack's own unlocked flag is stored under GameDataId when that id is set.
 */
using UnityEngine;

namespace Purchases
{
    [System.Serializable]
    public class Pack
    {
        [SerializeField]
        private string id;
        [SerializeField]
        private bool isConsumable;
        [SerializeField]
        private string analyticsName;
        [SerializeField]
        private string gameDataId;
        [SerializeField]
        private string analyticsAffiliation;
        [SerializeField]
        private string[] vehicleIds;
        [SerializeField]
        private bool unlockAllVehicles;
        [SerializeField]
        private string[] characterIds;
        [SerializeField]
        private bool unlockAllCharacters;
        [SerializeField]
        private int impulsesAmount;
        [SerializeField]
        private int shieldsAmount;
        [SerializeField]
        private int multipliersAmount;
        [SerializeField]
        private int coinsAmount;
        [SerializeField]
        private int bucksAmount;

        #region Properties
        public string Id
        {
            get { return id; }
        }

        public bool IsConsumable
        {
            get { return isConsumable; }
        }

        public string GameDataId
        {
            get { return gameDataId; }
        }

        public int ImpulsesAmount
        {
            get { return impulsesAmount; }
        }

        public int ShieldsAmount
        {
            get { return shieldsAmount; }
        }

        public int MultipliersAmount
        {
            get { return multipliersAmount; }
        }

        public int CoinsAmount
        {
            get { return coinsAmount; }
        }

        public int BucksAmount
        {
            get { return bucksAmount; }
        }

        public string[] UnlockableCharactersId
        {
            get { return characterIds; }
        }

        public string[] UnlockableVehiclesId
        {
            get { return vehicleIds; }
        }
        #endregion

        #region external API
        /// <summary>
        /// Restores pass logAnalytics false, so contents are granted without logging a new
        /// real-money purchase.
        /// </summary>
        public void OnPackBought( bool logAnalytics = true )
        {
            // Consumable packs always grant. For a non-consumable pack whose listed items are all
            // unlocked already, nothing is granted, not even the coins, shields and other amounts,
            // so a repeated restore adds nothing.
            if( !packAlreadyUnlocked() )
            {
                unlockVehicles( true );
                unlockCharacters( true );
                ShopCharacter.Instance.AddImpulses( impulsesAmount );
                ShopCharacter.Instance.AddShields( shieldsAmount );
                ShopCharacter.Instance.AddFullMultiplys( multipliersAmount );
                ShopCharacter.Instance.AddCoins( coinsAmount, analyticsName );
                ShopCharacter.Instance.AddBills( bucksAmount, analyticsName );
                if( logAnalytics )
                {
                    AlleTro.Bridge.logRealMoneyPurchase( analyticsName, 1, analyticsAffiliation, AlleTro.Bridge.getProductLocalizedPrice( Id ) );
                }
            }
            // Saved even when nothing was granted, so InitUnlock re-applies the unlocks on later
            // launches.
            if( !string.IsNullOrEmpty( GameDataId ) )
            {
                GameData.SavePackUnlocked( GameDataId, true );
            }
        }

        public void OnPackRestored()
        {
            OnPackBought( false );
        }

        /// <summary>
        /// Re-applies only the unlocks, without sound, and only for a non-consumable pack whose
        /// saved flag is set. Amounts are never granted here.
        /// </summary>
        public void InitUnlock()
        {
            if( !IsConsumable && !string.IsNullOrEmpty( GameDataId ) && GameData.IsPackUnlocked( GameDataId ) )
            {
                unlockVehicles( false );
                unlockCharacters( false );
            }
        }

        /// <summary>
        /// Takes back only the unlocks. The impulses, shields, multipliers, coins and bucks granted
        /// at purchase are kept.
        /// </summary>
        public void OnRefund()
        {
            refundVehicles();
            refundCharacters();
            if( !string.IsNullOrEmpty( GameDataId ) )
            {
                GameData.SavePackUnlocked( GameDataId, false );
            }
        }
        #endregion

        #region internal
        /// <summary>
        /// With unlockAllVehicles set, the listed ids are ignored, no per-vehicle pack flags are
        /// saved and playSound is not passed on.
        /// </summary>
        private void unlockVehicles( bool playSound = true )
        {
            if( unlockAllVehicles )
            {
                ShopCharacter.Instance.UnlockAllVehicles( false );
            }
            else
            {
                foreach( var id in UnlockableVehiclesId )
                {
                    ShopCharacter.Instance.UnlockCar( id, false, false, false, playSound );
                    // Stores a per-vehicle flag that refundVehicles clears again when it refunds
                    // that vehicle.
                    GameData.SaveVehiclePackUnlocked( id, true );
                }
            }
        }

        private void unlockCharacters( bool playSound = true )
        {
            if( unlockAllCharacters )
            {
                ShopCharacter.Instance.UnlockAllCharacters( false );
            }
            else
            {
                foreach( var id in UnlockableCharactersId )
                {
                    ShopCharacter.Instance.UnlockSkin( id, false, false, false, playSound );
                    GameData.SaveCharacterPackUnlocked( id, true );
                }
            }
        }

        private void refundVehicles()
        {
            if( unlockAllVehicles )
            {
                refundAllVehicles();
            }
            else
            {
                foreach( var id in UnlockableVehiclesId )
                {
                    int vehicleIndex = ShopCharacter.Instance.GetVehicleIndex( id );
                    // A vehicle is refunded only when both its own saved unlock and the all-cars
                    // flag are false. In that case RefundCar runs and the pack flag is cleared. If
                    // either flag is true, the vehicle is kept.
                    if( ( GameData.LoadUnlockCar( vehicleIndex ) == false ) && ( GameData.LoadUnlockAllCars() == false ) )
                    {
                        ShopCharacter.Instance.RefundCar( vehicleIndex );
                        GameData.SaveVehiclePackUnlocked( id, false );
                    }
                }
            }
        }

        private void refundAllVehicles()
        {
            // Refunds every index of players that has no saved per-car unlock. Unlike the per-id
            // branch, it doesn't check LoadUnlockAllCars or clear per-vehicle pack flags.
            for( int i = 0; i < ShopCharacter.Instance.players.Length; ++i )
            {
                if( GameData.LoadUnlockCar( i ) == false )
                {
                    ShopCharacter.Instance.RefundCar( i );
                }
            }
        }

        private void refundCharacters()
        {
            if( unlockAllCharacters )
            {
                refundAllCharacters();
            }
            else
            {
                foreach( var id in UnlockableCharactersId )
                {
                    int characterIndex = ShopCharacter.Instance.GetCharacterIndex( id );
                    // Same rule as for vehicles: a character is refunded only when both its saved
                    // skin unlock and the all-skins flag are false.
                    if( ( GameData.LoadUnlockSkin( characterIndex ) == false ) && ( GameData.LoadUnlockAllSkins() == false ) )
                    {
                        ShopCharacter.Instance.RefundSkin( characterIndex );
                        GameData.SaveCharacterPackUnlocked( id, false );
                    }
                }
            }
        }

        private void refundAllCharacters()
        {
            // Walks every index of skins and refunds each one whose saved per-skin unlock is
            // false.
            for( int i = 0; i < ShopCharacter.Instance.skins.Length; ++i )
            {
                if( GameData.LoadUnlockSkin( i ) == false )
                {
                    ShopCharacter.Instance.RefundSkin( i );
                }
            }
        }

        /// <summary>
        /// Returns false as soon as any required item is locked. A non-consumable pack with empty
        /// id lists and no unlock-all flags counts as already unlocked, so its amounts are never
        /// granted.
        /// </summary>
        private bool packAlreadyUnlocked()
        {
            if( IsConsumable )
            {
                return false;
            }

            if( unlockAllCharacters )
            {
                if( !ShopCharacter.Instance.AllSkinsUnlocked() )
                {
                    return false;
                }
            }
            else
            {
                foreach( var id in UnlockableCharactersId )
                {
                    if( !ShopCharacter.Instance.GetCharacterById( id ).isUnLock )
                    {
                        return false;
                    }
                }
            }

            if( unlockAllVehicles )
            {
                if( !ShopCharacter.Instance.AllPlayersUnlocked() )
                {
                    return false;
                }
            }
            else
            {
                foreach( var id in UnlockableVehiclesId )
                {
                    if( !ShopCharacter.Instance.GetVehicleById( id ).isUnLock )
                    {
                        return false;
                    }
                }
            }

            return true;
        }
        #endregion
    }
}
