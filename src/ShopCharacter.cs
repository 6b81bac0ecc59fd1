/*
 * Runs the garage and shop for player vehicles, rider skins, upgrades and consumable items, and
 * drives the menu scene around the selected vehicle. Purchases check the Coin or Buck balance held
 * in GameData, deduct it through AddCoins or AddBills, change an in-memory unlock flag or counter,
 * save it, and log the sale through AlleTro.Bridge. When the balance is short, a coin or bill pack
 * is offered whose id is stored for OnBuyMoreCoinsDialogComplete. Awake sets the static instance
 * before Start fills localized names and Init loads saved state. Update then animates the menu
 * camera, the vehicle lights and the particle positions each frame.
 */
using UnityEngine;
using System.Collections;

public class ShopCharacter : MonoBehaviour
{

	/// <summary>
	/// Public constant with no reader in this class; any text shown on a bought item comes from
	/// elsewhere.
	/// </summary>
	public const string textPurchased = "DONE!";

	/// <summary>
	/// When true, Init resumes each vehicle's AnimatorController and plays its idle pose.
	/// </summary>
	public bool charactersWithBones = false;
	/// <summary>
	/// Shared rider material; SelectSkin swaps its main texture, so every renderer that uses it
	/// changes at once.
	/// </summary>
	public Material skinsMaterial = null;
	/// <summary>
	/// Array position is the skin's identity: it picks the saved unlock slot and the
	/// "SKINS/SKIN_NN" localization key, and index 0 is always free.
	/// </summary>
	public SkinData[] skins = null;
	/// <summary>
	/// Array position is the vehicle's identity: it picks the saved unlock and upgrade slots and
	/// the "CARS/CAR_NN" key, and index 0 is always unlocked.
	/// </summary>
	public CharacterData[] players = null;
	/// <summary>
	/// Inspector data for one vehicle, plus runtime state (name, priceText, unlock flag, upgrade
	/// levels) that is filled from localization and GameData at start.
	/// </summary>
	[System.Serializable]
	public class CharacterData
	{
		/// <summary>
		/// Key used by the string lookups (UnlockCar by id, GetVehicleById, GetVehicleIndex) and
		/// appended to the currency analytics concept.
		/// </summary>
		public string analyticsId;
		/// <summary>
		/// Store product id whose localized price fills priceText for RealMoney vehicles.
		/// </summary>
		public string productId;
		public GameObject player;
		/// <summary>
		/// Replaced in SetNames by the localized term, and then lowercased without spaces to build
		/// purchase analytics names.
		/// </summary>
		public string name = null;
		public MeshRenderer skinRenderer = null;
        /// <summary>
        /// Float, but cast to int when spent; LoadVehiclePrices sets it to -1 for RealMoney
        /// vehicles when the store is not ready.
        /// </summary>
        public float price = 0;
		/// <summary>
		/// Text shown as the price: the number for Coin or Buck items, the store's localized price,
		/// or "BUY" as a placeholder.
		/// </summary>
		[HideInInspector] public string priceText;
        public PriceType priceType = PriceType.Coin;
		/// <summary>
		/// Runtime unlock flag; InitUnlockPlayer rebuilds it from GameData, and UnlockCar and
		/// RefundCar keep both in step.
		/// </summary>
		public bool isUnLock = false;
		/// <summary>
		/// Number of nitro upgrades bought for this vehicle; also the index into nitroLevels of the
		/// next upgrade's price.
		/// </summary>
		public int nitroLevel = 0;
		public int magnetLevel = 0;
		public int multScoreLevel = 0;
		public bool cameraNearer = false;
		public string achievementId;
	}
	/// <summary>
	/// Inspector data for one rider skin; it follows the same pricing and unlock rules as
	/// CharacterData.
	/// </summary>
	[System.Serializable]
	public class SkinData
	{
		public string analyticsId;
		public string productId;
		/// <summary>
		/// Texture set as the shared material's main texture when this skin is selected.
		/// </summary>
		public Texture skin = null;
		public string name = null;
		public float price = 0;
		[HideInInspector] public string priceText;
        public PriceType priceType = PriceType.Coin;
		public bool isUnLock = false;
		public string achievementId;
	}
	[System.Serializable]
	public class ItemData
	{
		public int price = 0;
        public PriceType priceType = PriceType.Coin;
	}
	/// <summary>
	/// Result of opening a box: for consumables and currency, amount is how many were granted; for
	/// Car and Skin, amount is the array index that was unlocked.
	/// </summary>
	public class BoxItemInfo
	{
		public BoxItem item;
		public int amount;
	}
    /// <summary>
    /// RealMoney items are bought through the store bridge; Coin and Buck items are paid from the
    /// saved balances.
    /// </summary>
    public enum PriceType
    {
        Coin, Buck, RealMoney
    }
    public enum BoxItem
    {
        Impulse, Shield, FullMultiply, Coin, Bill, Car, Skin, Superpack_Coins, Superpack_Bills
    }

	/// <summary>
	/// Packs get InitUnlock during Init and are looked up by Id in GetPackWithId.
	/// </summary>
	[SerializeField]
	private Purchases.Pack[] packs = null;

	public GameObject enemyFollow = null;

	/// <summary>
	/// Entry i is the price of going from level i to level i+1, so the array length is also the
	/// level cap; the magnet and multiplier arrays follow the same rule.
	/// </summary>
	public ItemData[] nitroLevels = null;
	public ItemData[] magnetLevels = null;
	public ItemData[] multScoreLevels = null;
	public ItemData shield = null;
	/// <summary>
	/// In-memory count of shields, loaded in Init and written back to GameData on every change; the
	/// other *Owned counters work the same way.
	/// </summary>
	private int shieldsOwned = 0;
	public ItemData fullMultiply = null;
	private int fullMultiplysOwned = 0;
	public ItemData box = null;
	public ItemData impulse = null;
	private int impulsesOwned = 0;
	/// <summary>
	/// Indexed by the absolute mission index that BuyMission computes, not by the position inside
	/// the current group.
	/// </summary>
	public int[] missionPrice;
	public int freeCoins;
	public int maxFreeBoxes;
	/// <summary>
	/// Minutes that must pass after a free box is used before the next one can be taken.
	/// </summary>
	public int freeBoxWaitPeriod; //minutos
	/// <summary>
	/// Hours after the last reset when the free box counter may be reset again.
	/// </summary>
	public int freeBoxResetPeriod; //horas
	/// <summary>
	/// Parallel to buyCoinsIds: entry i is the coin amount granted by store product buyCoinsIds[i].
	/// </summary>
	public int[] buyCoinsAmount = null;
	public string[] buyCoinsIds = null;
	/// <summary>
	/// Parallel to buyBucksIds: entry i is the bill amount granted by store product buyBucksIds[i].
	/// </summary>
	public int[] buyBillsAmount = null;
	public string[] buyBucksIds = null;

    public float startPosZ = 0;

	/// <summary>
	/// Set by StartAnimation and ResetAnimation, cleared by EndAnimation; read through IsAnimation.
	/// </summary>
	private bool anim = false;
	private bool enemyAnim = false;
	public Vector3 camRot;
	/// <summary>
	/// Initial shift of the camera along world forward, added in CamPos.
	/// </summary>
	public float camDespIni = 0f;
	public float camDistIni = 0f;
	/// <summary>
	/// camDist swings between camDistMin and camDistMax while the menu camera spring runs.
	/// </summary>
	public float camDistMax = 0f;
	public float camDistMin = 0f;
	public float camHeight = 0f;
	public AnimationClip animacionIni;
	public AnimationClip animacionRace;
	/// <summary>
	/// Current camera pull-back along its own forward axis, changed every frame by CamSpring.
	/// </summary>
	private float camDist = 0;
	private float camDesp = 0;
	/// <summary>
	/// Enables the back-and-forth camera motion; StartAnimation and ResetAnimation turn it off and
	/// Init turns it back on.
	/// </summary>
	private bool camSpring = true;
	/// <summary>
	/// Direction of the spring: true moves toward camDistMin, false toward camDistMax.
	/// </summary>
	private bool camCloser = false;
	/// <summary>
	/// Last time camDist moved; a turn at either end waits two seconds after this.
	/// </summary>
	private float camUpdateTime = 0;
	/// <summary>
	/// Index into players of the selected vehicle; CamPos, the light effects and the upgrades all
	/// act on it.
	/// </summary>
	private int carIndex = 0;
	private int skinIndex = 0;
	private Vector3 getMousePos;
	private string getKeyDir;
	/// <summary>
	/// While true, Update runs the menu light effects; StartAnimation turns it off.
	/// </summary>
	private bool lightsMM = true;
	private bool policeLightsOn = false;
	/// <summary>
	/// Time of the last police light switch; the blink cycle is measured from here.
	/// </summary>
	private float policeLightsTime = 0;
	private bool headLightsOn = false;
	private float headLightsTime = 0;
	private bool usingImpulse = false;
	private bool usingShield = false;
	private bool usingFullMultiply = false;
	/// <summary>
	/// Set before each store purchase request; this class never clears it.
	/// </summary>
	[HideInInspector]
    public bool buying = false;
    public float buyingEnd;

	public GameObject sidewalksBehind;
	public GameObject buildingsBehind;
	public GameObject skinMM;
	public Animation[] bankDoors = null;
	public Animation[] bankPolices = null;

	/// <summary>
	/// Clears the saved state named by each flag; the currency, no-ads, coins x2 and missions
	/// resets sit inside the per-vehicle loop, so they run once for every vehicle and run not at
	/// all when players is empty.
	/// </summary>
	void ResetData (bool resetSkins, bool resetPlayers, bool resetItems, bool coins, bool noAds, bool coinsx2, bool missions)
	{

		for (int i = 0; i < skins.Length; i++) {
			if (resetSkins)
				GameData.SaveUnlockSkin (false, i);
		}

		for (int i = 0; i < players.Length; i++) {
			if (resetPlayers)
				GameData.SaveUnlockCar (false, i);
			if (resetItems) {
				GameData.SaveNitroLevel (0, i);
				GameData.SaveMagnetLevel (0, i);
				GameData.SaveMultScoreLevel (0, i);
				GameData.SaveImpulses (0);
				GameData.SaveShields (0);
				GameData.SaveFullMultiplys (0);
			}
			if (coins) {
				GameData.SaveCoin (0);
				GameData.SaveBill (0);
			}
			if (noAds)
				GameData.SaveNoAds (false);
			if (coinsx2)
				GameData.SaveCoinsx2 (false);
			if (missions)
				Missions.instance.ResetMissions ();
		}
	}

	/// <summary>
	/// Analytics category for the next real-money coin or bill pack; each Buy* path sets it just
	/// before offering a pack, and BuyPackCoins and BuyPackBills read it.
	/// </summary>
	public string CurrentAffiliation{ get; set; }

	/// <summary>
	/// Single shared instance, assigned in Awake; other methods here reach settings through it as
	/// well as through this.
	/// </summary>
	public static ShopCharacter instance = null;

	public static ShopCharacter Instance
	{
		get
		{
			return instance;
		}
	}

    public Purchases.Pack[] Packs { get { return packs; } }

	/// <summary>
	/// Stops the bank animations so nothing plays before Init poses them, and mutes every vehicle's
	/// AudioSource while the menu is shown.
	/// </summary>
	void Awake ()
	{
		instance = this;
		InitEnemyFollow ();

		for (int i = 0; i < bankDoors.Length; i++) {
			bankDoors [i].Stop ();
		}
		for (int i = 0; i < bankPolices.Length; i++) {
			bankPolices [i].Stop ();
		}

		for (int i = 0; i < players.Length; i++) {
			CharacterData d = players [i];
			d.player.GetComponent<AudioSource> ().enabled = false;
		}
	}

	/// <summary>
	/// SetNames must run before Init, because names are needed for the analytics strings built when
	/// items unlock.
	/// </summary>
	void Start ()
	{
		SetNames ();
		Init ();
	}

	/// <summary>
	/// Builds two-digit keys from the array position: i = 0 gives "CARS/CAR_01" and i = 9 gives
	/// "CARS/CAR_10"; past 99 the number has three digits. Only the first localization source is
	/// used.
	/// </summary>
	void SetNames ()
	{
        var languageSource = I2.Loc.LocalizationManager.Sources[0];
		for (int i = 0; i < players.Length; i++) {
			CharacterData d = players [i];
			string text = "CARS/CAR_";
			int v = i + 1;
			if (v < 10)
				text = text + "0" + v;
			else
				text += v;
			d.name = languageSource.GetTermTranslation (text);
		}
		for (int i = 0; i < skins.Length; i++) {
			SkinData d = skins [i];
			string text = "SKINS/SKIN_";
			int v = i + 1;
			if (v < 10)
				text = text + "0" + v;
			else
				text += v;
			d.name = languageSource.GetTermTranslation (text);
		}
	}

	/// <summary>
	/// Rebuilds the menu scene from saved data. The vehicle loop resets every vehicle's lights,
	/// pose and saved levels; the consumable counters are reloaded on each pass, so the last pass
	/// wins. After that the saved vehicle and skin are selected and the camera is placed next to
	/// the vehicle.
	/// </summary>
	public void Init ()
	{
		ShowSidewalksBehind ();
		// Particles switch on only after the delay in InitParticles; StartAnimation stops this
		// coroutine if it runs first.
		StartCoroutine (InitParticles ());
		camSpring = true;
		carIndex = GameData.LoadSelectPlayer ();
		policeLightsOn = false;
		policeLightsTime = Time.time;
		headLightsOn = false;
		headLightsTime = Time.time;
		lightsMM = true;
		for (int i = 0; i < players.Length; i++) {
            var playerController = players [i].player.GetComponent<Controller>();
			playerController.TurnPoliceLightsOff ();
			// The vehicle controller is disabled in the menu so input and physics do not move the
			// vehicles on display.
			playerController.enabled = false;

			players [i].player.SetActive (true);
			if (instance.charactersWithBones) {
				players [i].player.GetComponent<AnimatorController> ().Resume ();
				players [i].player.GetComponent<AnimatorController> ().PlayerIdle ();
			}
			InitPlayerPos (i);
			InitSkinDommy ();
			InitUnlockPlayer (i);
			InitNitro (i);
			InitMagnet (i);
			InitMultScore (i);
			InitShield ();
			InitFullMultiply ();
			InitImpulse ();
		}
		foreach (var p in packs) {
			p.InitUnlock ();
		}
		// SelectCar hides every vehicle except the saved one; the loop above first activated all
		// of them so each could be set up.
		SelectCar (carIndex);
		
		skinIndex = GameData.LoadSelectSkin ();
		for (int i = 0; i < skins.Length; i++) {
			InitUnlockSkin (i);
		}
		foreach (var p in packs) {
			p.InitUnlock ();
		}
		SelectSkin (skinIndex);
			
		camDist = camDistIni;
		camDesp = camDespIni;
		// The rotation is set before CamPos, because CamPos uses the camera's forward vector to
		// place it behind the vehicle.
		CameraFollow.instace.transform.localRotation = Quaternion.Euler (camRot.x, camRot.y, camRot.z);
		CameraFollow.instace.transform.localPosition = CamPos (CameraFollow.instace.transform.forward);
		for (int i = 0; i < bankDoors.Length; i++) {
			// Rewind, Play, Sample and Stop in that order apply the first frame of each bank
			// animation and then halt it, so the scene shows the start pose until StartAnimation
			// plays it.
			bankDoors [i].Rewind ();
			bankDoors [i].Play ();
			bankDoors [i].Sample ();
			bankDoors [i].Stop ();
		}
		for (int i = 0; i < bankPolices.Length; i++) {
			bankPolices [i].Rewind ();
			bankPolices [i].Play ();
			bankPolices [i].Sample ();
			bankPolices [i].Stop ();
		}
	}

	public void InitPlayersPos ()
	{
		for (int i = 0; i < players.Length; i++) {
			InitPlayerPos (i);
		}
	}
	
	private void InitPlayerPos (int i)
	{
		players [i].player.transform.localPosition = GetIniPlayerPos ();
		players [i].player.transform.localRotation = GetIniPlayerRot ();
	}

	/// <summary>
	/// Shows the menu character and restarts its Animator at the "Ini" state.
	/// </summary>
	public void InitSkinDommy ()
	{
		skinMM.SetActive (true);
		skinMM.GetComponent<Animator> ().Play ("Ini");
	}
	
	public void DisableSkinDommy ()
	{
		skinMM.SetActive (false);
	}
	
	/// <summary>
	/// Moves every vehicle onto the 3D pedestal used by the shop view; InitPlayersPos puts them
	/// back at the start spot.
	/// </summary>
	public void ShopPlayersPos ()
	{
		for (int i = 0; i < players.Length; i++) {
			
			ShopPlayerPos (i);
		}
	}
	
	private void ShopPlayerPos (int i)
	{

		players [i].player.transform.localPosition = GetShopPlayerPos ();
		players [i].player.transform.localRotation = GetShopPlayerRot ();

	}

	/// <summary>
	/// Skin 0 is forced unlocked and saved on every Init; any other skin is unlocked by its own
	/// saved flag or by the unlock-all-skins flag.
	/// </summary>
	private void InitUnlockSkin (int nskin)
	{
		if (nskin == 0) {
			skins [nskin].isUnLock = true;
			GameData.SaveUnlockSkin (true, nskin);
			GameData.SaveToDisk ();
		} else {
			skins [nskin].isUnLock = (GameData.LoadUnlockSkin (nskin) || GameData.LoadUnlockAllSkins ());
		}
	}

	/// <summary>
	/// Same rule for vehicles: index 0 is always unlocked and saved, and the rest read their own
	/// flag or the unlock-all-cars flag.
	/// </summary>
	private void InitUnlockPlayer (int nplayer)
	{
		if (nplayer == 0) {
			players [nplayer].isUnLock = true;
			GameData.SaveUnlockCar (true, nplayer);
			GameData.SaveToDisk ();	
		} else {
			players [nplayer].isUnLock = (GameData.LoadUnlockCar (nplayer) || GameData.LoadUnlockAllCars ());
			
		}
	}

	private void InitNitro (int nplayer)
	{
		players [nplayer].nitroLevel = GameData.LoadNitroLevel (nplayer);
	}

	private void InitMagnet (int nplayer)
	{
		players [nplayer].magnetLevel = GameData.LoadMagnetLevel (nplayer);
	}

	void InitMultScore (int nplayer)
	{
		players [nplayer].multScoreLevel = GameData.LoadMultScoreLevel (nplayer);
	}
	
	private void InitShield ()
	{
		shieldsOwned = GameData.LoadShields ();
	}

	private void InitFullMultiply ()
	{
		fullMultiplysOwned = GameData.LoadFullMultiplys ();
	}
	
	private void InitImpulse ()
	{
		impulsesOwned = GameData.LoadImpulses ();
	}

	/// <summary>
	/// Waits until three seconds have passed since the game started, then turns on the bill, road
	/// and dust particles. The bill particles go 2.5 units behind the camera in z and the dust
	/// particles at the camera's z.
	/// </summary>
	private IEnumerator InitParticles ()
	{
        //wait for particles to loop partially to start activating
        while (Time.time < 3)
        {
            // When time is paused, WaitForFixedUpdate is yielded instead of a plain frame yield.
            if (Time.timeScale == 0)
            {
                yield return new WaitForFixedUpdate();
            }
            else
            {
                yield return 0;
            }
        }
        GameController.Instance.billParticles.SetActive(true);
        GameController.Instance.billParticles.transform.position = new Vector3(GameController.Instance.billParticles.transform.position.x, GameController.Instance.billParticles.transform.position.y, CameraFollow.instace.transform.position.z - 2.5f);
        GameController.Instance.roadParticles.SetActive(true);
        GameController.Instance.dustParticles.SetActive(true);
		GameController.Instance.dustParticles.transform.position = new Vector3(GameController.Instance.dustParticles.transform.position.x, GameController.Instance.dustParticles.transform.position.y, CameraFollow.instace.transform.position.z);
	}

	/// <summary>
	/// Start spot for a run: origin on x and y, startPosZ on z, with no rotation.
	/// </summary>
	public Vector3 GetIniPlayerPos ()
	{
		return new Vector3 (0, 0, startPosZ);
	}

	public Quaternion GetIniPlayerRot ()
	{
		return Quaternion.Euler (0f, 0f, 0f);
		
	}

	/// <summary>
	/// Pedestal position, moved 0.2 units along its forward and 0.2 units along its up, so the
	/// vehicle sits slightly ahead of it and above it.
	/// </summary>
	public Vector3 GetShopPlayerPos ()
	{
		return GUIController.instance.pedestal3D.transform.position + GUIController.instance.pedestal3D.transform.forward * 0.2f + GUIController.instance.pedestal3D.transform.up * 0.2f;
	}

	public Quaternion GetShopPlayerRot ()
	{
		return GUIController.instance.pedestal3D.transform.rotation;
	}

	/// <summary>
	/// The particle z positions follow the camera every frame, so the effects stay with the view as
	/// it moves.
	/// </summary>
	void Update ()
	{
		CamSpring ();
		if (lightsMM) {
			PlayerPoliceLights ();
			PlayerHeadLights ();
		}
		GameController.Instance.billParticles.transform.position = new Vector3(GameController.Instance.billParticles.transform.position.x, GameController.Instance.billParticles.transform.position.y, CameraFollow.instace.transform.position.z - 2.5f);

		GameController.Instance.dustParticles.transform.position = new Vector3(GameController.Instance.dustParticles.transform.position.x, GameController.Instance.dustParticles.transform.position.y, CameraFollow.instace.transform.position.z);
	}

	/// <summary>
	/// Per-frame spring: camDist moves by 0.0005 / pixelSize each frame toward the current end,
	/// stays there two seconds after its last move, then turns. With pixelSize 1 the step is
	/// 0.0005, so a range of 1 unit takes 2000 frames one way.
	/// </summary>
	void CamSpring ()
	{
		//--Camera Spring Effect
		if (camSpring) {
			// The step depends on the frame rate and on the device's pixelSize, not on
			// Time.deltaTime.
			float divider = 0.0005f / GUIResolution.instance.GetDevice ().pixelSize;
			float waitSeconds = 2f;
			if (camCloser) {
				if (camDist > camDistMin) {
					camDist -= divider;
					// Refreshed on every moving frame, so the two-second hold starts when the
					// limit is reached.
					camUpdateTime = Time.time;
				} else if (Time.time - camUpdateTime > waitSeconds) {
					camCloser = false;
				}
			} else {
				if (camDist < camDistMax) {
					camDist += divider;
					camUpdateTime = Time.time;
				} else if (Time.time - camUpdateTime > waitSeconds) {
					camCloser = true;
				}
			}
			CameraFollow.instace.transform.position = CamPos (CameraFollow.instace.transform.forward);
		}
	}
	
	/// <summary>
	/// Keeps the selected vehicle's x and z, sets height to camHeight, pulls back by camDist
	/// against the camera's forward, then shifts by camDesp along world forward.
	/// </summary>
	Vector3 CamPos (Vector3 camForward)
	{
		return new Vector3(players[carIndex].player.transform.position.x, camHeight, players[carIndex].player.transform.position.z) - camForward*camDist + Vector3.forward*camDesp;
	}

	public bool AllPlayersUnlocked ()
	{
		for (int i = 0; i < players.Length; i++) {
			if (!IsPlayerUnlocked (i))
				return false;
		}
		return true;
	}
	
	/// <summary>
	/// Vehicles sold for real money are skipped, so this answers whether a box can still unlock a
	/// vehicle; with no vehicles it returns true.
	/// </summary>
	public bool AllNonRealMoneyPlayerUnlocked ()
	{
		for (int i = 0; i < players.Length; i++) {
			if (players[i].priceType != PriceType.RealMoney)
			if (!IsPlayerUnlocked (i))
				return false;
		}
		return true;
	}

	public bool AllSkinsUnlocked ()
	{
		for (int i = 0; i < skins.Length; i++) {
			if (!IsSkinUnlocked (i))
				return false;
		}
		return true;
	}
	
	/// <summary>
	/// Skin version of the check above; UseBox relies on it so its random search has at least one
	/// candidate.
	/// </summary>
	public bool AllNonRealMoneySkinsUnlocked ()
	{
		for (int i = 0; i < skins.Length; i++) {
			if (skins[i].priceType != PriceType.RealMoney)
			if (!IsSkinUnlocked (i))
				return false;
		}
		return true;
	}

	public bool IsCurrentPlayerUnlocked ()
	{
		return IsPlayerUnlocked (carIndex);
	}

	public bool IsCurrentSkinUnlocked ()
	{
		return IsSkinUnlocked (skinIndex);
	}

	public bool IsPlayerUnlocked (int index)
	{
		return players [index].isUnLock;
	}
	
	public bool IsSkinUnlocked (int index)
	{
		return skins [index].isUnLock;
	}
	
	/// <summary>
	/// An unlocked vehicle is only selected. A locked one is paid in coins or bucks when the
	/// balance covers the price, otherwise a pack offer opens. RealMoney only starts a store
	/// request and unlocks nothing here.
	/// </summary>
	public void BuyCar (int index)
	{
		if (players[index].isUnLock) {
			carIndex = index;
			GameData.SaveSelectPlayer (carIndex);
            GUIController.instance.ShowCarPrices();
			SelectCar (carIndex);
			return;
		}
		if (players[index].priceType == PriceType.Coin) {
			if (GameData.LoadCoin () >= players[index].price) {
				// The float price is cast to int and negated, so a price of 1500 subtracts 1500
				// and logs the concept "Bike_<analyticsId>".
				AddCoins ((int)-players[index].price, "Bike_"+players[index].analyticsId);
				UnlockCar (index, true);
			} else {
				CurrentAffiliation = "Bikes";
				AskForCoinsPackage ((int)players[index].price);
			}
        } else if (players[index].priceType == PriceType.Buck) {
            if (GameData.LoadBill() >= players[index].price) {
                AddBills((int)-players[index].price, "Bike_" + players[index].analyticsId);
                UnlockCar(index, true);
            } else {
				CurrentAffiliation = "Bikes";
                AskForBillsPackage((int)players[index].price);
            }
		} else if (players[index].priceType == PriceType.RealMoney) { // real money
			buying = true;
			AlleTro.Bridge.buyProduct(AppEventHandler.GetPlayerId(index));
        }
	}

    /// <summary>
    /// Skin version of BuyCar, with the same order: select if owned, pay if affordable, offer a
    /// pack if short, or start a store request for RealMoney.
    /// </summary>
    public void BuySkin (int index)
	{
		if (skins[index].isUnLock) {
			skinIndex = index;
			GameData.SaveSelectSkin (skinIndex);
            GUIController.instance.ShowSkinPrices();
			SelectSkin (skinIndex);
			return;
		}
		if (skins[index].priceType == PriceType.Coin) {
			if (GameData.LoadCoin () >= skins[index].price) {
				AddCoins ((int)-skins[index].price, "Skin_"+skins[index].analyticsId);
				UnlockSkin (index, true);
			} else {
				CurrentAffiliation = "Skins";
				AskForCoinsPackage ((int)skins[index].price);
			}
        } else if (skins[index].priceType == PriceType.Buck) {
            if (GameData.LoadBill() >= skins[index].price) {
                AddBills((int)-skins[index].price, "Skin_" + skins[index].analyticsId);
                UnlockSkin(index, true);
            } else {
				CurrentAffiliation = "Skins";
                AskForBillsPackage((int)skins[index].price);
            }
		} else if (skins[index].priceType == PriceType.RealMoney) { // real money
			buying = true;
			AlleTro.Bridge.buyProduct(AppEventHandler.GetSkinId(index));
        }
	}

	/// <summary>
	/// Out-of-range indices are ignored. Otherwise exactly one vehicle object stays active.
	/// </summary>
	public void SelectCar (int index)
	{
		if (index < 0 || index >= players.Length)
			return;
		for (int i = 0; i < players.Length; i++) {
			if (i == index) {
				players [i].player.SetActive (true);
			} else {
				players [i].player.SetActive (false);
			}
		}
	}
	
	/// <summary>
	/// Out-of-range indices are ignored; the texture goes on the shared material, not on one
	/// renderer.
	/// </summary>
	public void SelectSkin (int index)
	{
		if (index < 0 || index >= skins.Length)
			return;
        skinsMaterial.SetTexture("_MainTex", skins[index].skin);
	}
	
	/// <summary>
	/// Stores a separate box-unlock flag and then does a full unlock with autoselect, sound, save
	/// and analytics.
	/// </summary>
	public void UnlockCarBox (int index)
	{
		GameData.SaveUnlockCarBox (true, index);
		UnlockCar (index, true);
	}
	
	public void UnlockSkinBox (int index)
	{
		GameData.SaveUnlockSkinBox (true, index);
		UnlockSkin (index, true);
	}

	/// <summary>
	/// Unlocks each vehicle without selecting it, saving its flag or playing a sound, so callers
	/// must persist the unlock-all state themselves.
	/// </summary>
	public void UnlockAllVehicles (bool logAnalytics = true)
	{
		for (int i = 0; i < players.Length; i++) {
			UnlockCar(i, false, logAnalytics, false, false);
		}
	}

	/// <summary>
	/// Linear search by analyticsId; the first match wins, and an unknown id runs past the end and
	/// does nothing.
	/// </summary>
	public void UnlockCar (string id, bool autoselect, bool logAnalytics = true, bool saveGameData = true, bool playSound = true)
	{
		int i = 0;
		foreach (var p in players) {
			if (id == p.analyticsId) {
				break;
			} else {
				i++;
			}
		}
		if (i < players.Length) {
			UnlockCar (i, autoselect, logAnalytics, saveGameData, playSound);
		}
	}

    /// <summary>
    /// Returns the first vehicle whose analyticsId equals id, or null when none matches.
    /// </summary>
    public CharacterData GetVehicleById(string id)
    {
        var i = 0;
        foreach (var p in players)
        {
            if (id == p.analyticsId) {
				break;
			} else {
				i++;
			}
        }
        if (i < players.Length) {
			return players[i];
		} else {
			return null;
		}
    }

	/// <summary>
	/// Index of the first vehicle with this analyticsId, or -1.
	/// </summary>
	public int GetVehicleIndex(string vehicleId)
	{
		var i = 0;
		foreach (var p in players)
		{
			if (vehicleId == p.analyticsId) {
				break;
			} else {
				i++;
			}
		}
		if (i < players.Length) {
			return i;
		} else {
			return -1;
		}
	}

	/// <summary>
	/// Despite its name, searches the skins array and returns the first match or null.
	/// </summary>
	public SkinData GetCharacterById(string id)
	{
		var i = 0;
		foreach (var p in skins)
		{
			if (id == p.analyticsId) {
				break;
			} else {
				i++;
			}
		}
		if (i < skins.Length) {
			return skins [i];
		} else {
			return null;
		}
	}

	/// <summary>
	/// Index into skins of the first skin with this analyticsId, or -1.
	/// </summary>
	public int GetCharacterIndex (string characterId)
	{
		var i = 0;
		foreach (var p in skins)
		{
			if (characterId == p.analyticsId) {
				break;
			} else {
				i++;
			}
		}
		if (i < skins.Length) {
			return i;
		} else {
			return -1;
		}
	}

	/// <summary>
	/// Sets the runtime flag first so the checks work even when saving is skipped. Autoselect also
	/// saves the choice and refreshes the price UI.
	/// </summary>
	public void UnlockCar (int index, bool autoselect, bool logAnalytics = true, bool saveGameData = true, bool playSound = true)
	{
		players [index].isUnLock = true;

		if (saveGameData) {
            GameData.SaveUnlockCar(true, index);
        }

		if (autoselect) {
			carIndex = index;
			GameData.SaveSelectPlayer (carIndex);
			GUIController.instance.ShowCarPrices();
			SelectCar (carIndex);
		}

		if (playSound) {
			SoundManager.Instance.Play ("BuyClick");
		}

		if (logAnalytics) {
			if (players [index].priceType == PriceType.RealMoney) {
				// Analytics name is the 1-based index, "_Bike_", then the localized name
				// lowercased without spaces: index 2 named "Red Dragon" gives "3_Bike_reddragon".
				AlleTro.Bridge.logRealMoneyPurchase ((index + 1) + "_Bike_" + players [index].name.Replace (" ", string.Empty).ToLower (), 1, "Players_Car", players [index].priceText);
			} else {
				// Soft-currency unlocks use the same name with a "pur_" prefix and also increment
				// the saved purchase count for that currency.
				AlleTro.Bridge.logSoftCurrencyPurchase ("pur_" + (index + 1) + "_Bike_" + players [index].name.Replace (" ", string.Empty).ToLower (), players [index].price.ToString (), players [index].priceType.ToString ());
				GameData.AddPurchaseOfType (players [index].priceType);
				GameData.SaveToDisk ();
			}
		}
	}

    /// <summary>
    /// Skin version of UnlockAllVehicles; the sound flag takes its default, so the buy sound plays
    /// once per skin.
    /// </summary>
    public void UnlockAllCharacters(bool logAnalytics = true) 
	{
		for (int i = 0; i < skins.Length; i++) {
			UnlockSkin(i, false, logAnalytics, false);
        }
    }

	public void UnlockSkin (string id, bool autoselect, bool logAnalytics = true, bool saveGameData = true, bool playSound = true)
	{
		int i = 0;
		foreach (var p in skins) {
			if (id == p.analyticsId) {
				break;
			} else {
				i++;
			}
		}
		if (i < skins.Length) {
			UnlockSkin (i, autoselect, logAnalytics, saveGameData, playSound);
		}
	}

	/// <summary>
	/// Skin version of UnlockCar, with the same flag order; analytics names use "_Skin_" and the
	/// "Players_Skin" category.
	/// </summary>
	public void UnlockSkin (int index, bool autoselect, bool logAnalytics = true, bool saveGameData = true, bool playSound = true)
	{
		skins [index].isUnLock = true;

		if (saveGameData) {
            GameData.SaveUnlockSkin(true, index);
        }

        if (autoselect) {
			skinIndex = index;
			GameData.SaveSelectSkin(skinIndex);
			GUIController.instance.ShowSkinPrices ();
			SelectSkin(skinIndex);
		}

		if (playSound) {
			SoundManager.Instance.Play ("BuyClick");
		}

		if (logAnalytics) {
			if (skins [index].priceType == PriceType.RealMoney) {
				AlleTro.Bridge.logRealMoneyPurchase ((index + 1) + "_Skin_" + skins [index].name.Replace (" ", string.Empty).ToLower (), 1, "Players_Skin", skins [index].priceText);
			} else {
				AlleTro.Bridge.logSoftCurrencyPurchase ("pur_" + (index + 1) + "_Skin_" + skins [index].name.Replace (" ", string.Empty).ToLower (), skins [index].price.ToString (), skins [index].priceType.ToString ());
				GameData.AddPurchaseOfType (skins [index].priceType);
				GameData.SaveToDisk ();
			}
		}
	}

	/// <summary>
	/// Clears the unlock both in memory and on disk; selection is not changed here.
	/// </summary>
	public void RefundCar (int index)
	{
		players [index].isUnLock = false;
		GameData.SaveUnlockCar (false, index);
		GameData.SaveToDisk ();
	}

	public void RefundSkin (int index)
	{
		skins [index].isUnLock = false;
		GameData.SaveUnlockSkin (false, index);
		GameData.SaveToDisk ();
	}
	
	/// <summary>
	/// nMission is relative to the current mission group: if the group starts at 6 and nMission is
	/// 1, mission 7 is paid and logged as "pur_SkipMission_8".
	/// </summary>
	public void BuyMission (int nMission)
	{
		int nM = Missions.instance.GetFirstMissionInGroup () + nMission;
		if (GameData.LoadCoin () >= missionPrice [nM]) {
			AddCoins (-missionPrice [nM], "SkipMission");
			GameData.SaveMissionDone (nM, true);
			GUIController.instance.UpdateMissions ();
            SoundManager.Instance.Play ("BuyClick");
			AlleTro.Bridge.logSoftCurrencyPurchase ("pur_SkipMission_" + (nM + 1), missionPrice [nM].ToString (), "Coin");
			GameData.AddPurchaseOfType (PriceType.Coin);
			GameData.SaveToDisk ();
		} else {
			CurrentAffiliation = "GameplayMissions";
			AskForCoinsPackage (missionPrice[nM]);
		}
	}

	/// <summary>
	/// Picks the first entry in buyCoinsAmount that, added to the balance, reaches price. With 300
	/// coins, price 1000 and amounts [500, 1200], entry 0 gives 800 and entry 1 gives 1500, so
	/// entry 1 is offered with 700 missing. No dialog opens if no entry reaches the price.
	/// </summary>
	void AskForCoinsPackage (int price)
	{
        int missing = price - GameData.LoadCoin();
		for (int i = 0; i < buyCoinsAmount.Length; i++) {
			if (GameData.LoadCoin () + buyCoinsAmount [i] >= price) {
                // With the store ready, a two-button offer opens and the chosen product id is
                // saved for the dialog callback. Otherwise loadStore is requested and an
                // information dialog is shown instead.
                if (AlleTro.Bridge.IsStoreLoaded && AlleTro.Bridge.IsConnected)
                {
					Dialog d = Dialog.Create (Missions.instance.GetLanguageSource ().GetTermTranslation ("TEXTOS/TEXTO_03"), Missions.instance.GetLanguageSource ().GetTermTranslation ("TEXTOS/TEXTO_04") + missing.ToString () + Missions.instance.GetLanguageSource ().GetTermTranslation ("TEXTOS/TEXTO_05") + Missions.instance.GetLanguageSource ().GetTermTranslation ("TEXTOS/TEXTO_06") + buyCoinsAmount [i].ToString () + Missions.instance.GetLanguageSource ().GetTermTranslation ("TEXTOS/TEXTO_07") + AlleTro.Bridge.getProductLocalizedPrice (buyCoinsIds [i]) + Missions.instance.GetLanguageSource ().GetTermTranslation ("TEXTOS/TEXTO_08"), Missions.instance.GetLanguageSource ().GetTermTranslation ("TEXTOS/TEXTO_01"), Missions.instance.GetLanguageSource ().GetTermTranslation ("TEXTOS/TEXTO_02"));
					GameData.SavePackageToBuy (buyCoinsIds [i]);
					d.OnComplete += OnBuyMoreCoinsDialogComplete;
					break;
				}
				AlleTro.Bridge.loadStore ();
				Dialog.Create (Missions.instance.GetLanguageSource ().GetTermTranslation ("TEXTOS/TEXTO_15"), Missions.instance.GetLanguageSource ().GetTermTranslation ("TEXTOS/TEXTO_16") + missing.ToString () + Missions.instance.GetLanguageSource ().GetTermTranslation ("TEXTOS/TEXTO_17") + Missions.instance.GetLanguageSource ().GetTermTranslation ("TEXTOS/TEXTO_18"));
                break;
			}
		}
	}
    /// <summary>
    /// Bill version of AskForCoinsPackage, using buyBillsAmount and buyBucksIds; its offer dialog
    /// completes through the same callback.
    /// </summary>
    void AskForBillsPackage (int price)
    {
        int missing = price - GameData.LoadBill();
        for (int i = 0; i < buyBillsAmount.Length; i++)
        {
            if (GameData.LoadBill() + buyBillsAmount[i] >= price)
            {
                if (AlleTro.Bridge.IsStoreLoaded && AlleTro.Bridge.IsConnected)
                {
					Dialog d = Dialog.Create (Missions.instance.GetLanguageSource ().GetTermTranslation ("TEXTOS/TEXTO_09"), Missions.instance.GetLanguageSource ().GetTermTranslation ("TEXTOS/TEXTO_10") + missing.ToString () + Missions.instance.GetLanguageSource ().GetTermTranslation ("TEXTOS/TEXTO_11") + Missions.instance.GetLanguageSource ().GetTermTranslation ("TEXTOS/TEXTO_12") + buyBillsAmount [i].ToString () + Missions.instance.GetLanguageSource ().GetTermTranslation ("TEXTOS/TEXTO_13") + AlleTro.Bridge.getProductLocalizedPrice (buyBucksIds [i]) + Missions.instance.GetLanguageSource ().GetTermTranslation ("TEXTOS/TEXTO_14"), Missions.instance.GetLanguageSource ().GetTermTranslation ("TEXTOS/TEXTO_01"), Missions.instance.GetLanguageSource ().GetTermTranslation ("TEXTOS/TEXTO_02"));
					GameData.SavePackageToBuy (buyBucksIds [i]);
					d.OnComplete += OnBuyMoreCoinsDialogComplete;
					break;
				}
				AlleTro.Bridge.loadStore ();
				Dialog.Create (Missions.instance.GetLanguageSource ().GetTermTranslation ("TEXTOS/TEXTO_19"), Missions.instance.GetLanguageSource ().GetTermTranslation ("TEXTOS/TEXTO_20") + missing.ToString () + Missions.instance.GetLanguageSource ().GetTermTranslation ("TEXTOS/TEXTO_21") + Missions.instance.GetLanguageSource ().GetTermTranslation ("TEXTOS/TEXTO_22"));
				break;
			}
		}
	}
	/// <summary>
	/// A positive answer buys whichever product id was saved last, so the coin and bill offers
	/// share this callback.
	/// </summary>
	void OnBuyMoreCoinsDialogComplete(bool result) {
		if (result) {
			instance.buying = true;
			AlleTro.Bridge.buyProduct(GameData.LoadPackageToBuy());
		}
	}
	/// <summary>
	/// Reads the saved level for the selected vehicle and clamps it to the last price entry. The
	/// purchase also needs nitroLevel below the array length, so a maxed vehicle with enough money
	/// gets false and no pack offer. Example: 3 entries, level 3 uses price entry 2 and fails the
	/// cap check.
	/// </summary>
	public bool UpgradeNitro ()
	{
		int current_level = GameData.LoadNitroLevel (carIndex);
		if(current_level >= nitroLevels.Length) current_level = nitroLevels.Length-1;
		if (nitroLevels[current_level].priceType == PriceType.Coin) {
			// The cap uses the in-memory level while the price index comes from GameData;
			// InitNitro keeps the two equal.
			if (GameData.LoadCoin () >= nitroLevels[current_level].price && players[carIndex].nitroLevel < nitroLevels.Length) {
				AddCoins (-nitroLevels[current_level].price, "Upgrade_nitro");
				
				players [carIndex].nitroLevel += 1;
				GameData.SaveNitroLevel (players [carIndex].nitroLevel, carIndex);
				
				GUIController.instance.SetUpgradeItemsCost ();
				
				AlleTro.Bridge.logSoftCurrencyPurchase ("pur_Upgrade_nitro_" + players [carIndex].name.Replace (" ", string.Empty).ToLower (), nitroLevels [current_level].price.ToString (), nitroLevels [current_level].priceType.ToString ());
				GameData.AddPurchaseOfType (nitroLevels [current_level].priceType);
				GameData.SaveToDisk ();
				return true;
			} else if (GameData.LoadCoin () < nitroLevels[current_level].price) {
				CurrentAffiliation = "Upgrades_Nitro";
				AskForCoinsPackage (nitroLevels[current_level].price);
			}
        } else if (nitroLevels[current_level].priceType == PriceType.Buck) {
            if (GameData.LoadBill() >= nitroLevels[current_level].price && players[carIndex].nitroLevel < nitroLevels.Length) {
                AddBills(-nitroLevels[current_level].price, "NitroUpgrade");

                players[carIndex].nitroLevel += 1;
                GameData.SaveNitroLevel(players[carIndex].nitroLevel, carIndex);

                GUIController.instance.SetUpgradeItemsCost();

                AlleTro.Bridge.logSoftCurrencyPurchase("pur_Upgrade_nitro_" + players[carIndex].name.Replace(" ", string.Empty).ToLower(), nitroLevels[current_level].price.ToString(), nitroLevels[current_level].priceType.ToString());
				GameData.AddPurchaseOfType(nitroLevels[current_level].priceType);
                GameData.SaveToDisk();
				return true;
			} else if (GameData.LoadBill () < nitroLevels[current_level].price) {
				CurrentAffiliation = "Upgrades_Nitro";
				AskForBillsPackage (nitroLevels[current_level].price);
			}
		}
		return false;
	}

	/// <summary>
	/// Magnet version of UpgradeNitro: same clamp, cap, payment and pack-offer rules over
	/// magnetLevels.
	/// </summary>
	public bool UpgradeMagnet ()
	{
		int current_level = GameData.LoadMagnetLevel (carIndex);
		if(current_level >= magnetLevels.Length) current_level = magnetLevels.Length-1;
		if (magnetLevels[current_level].priceType == PriceType.Coin) {
			if (GameData.LoadCoin () >= magnetLevels[current_level].price && players[carIndex].magnetLevel < magnetLevels.Length) {
				AddCoins (-magnetLevels[current_level].price, "Upgrade_magnet");
				
				players [carIndex].magnetLevel += 1;
				GameData.SaveMagnetLevel (players [carIndex].magnetLevel, carIndex);
				
				GUIController.instance.SetUpgradeItemsCost ();
				
				AlleTro.Bridge.logSoftCurrencyPurchase ("pur_Upgrade_magnet_" + players [carIndex].name.Replace (" ", string.Empty).ToLower (), magnetLevels [current_level].price.ToString (), magnetLevels [current_level].priceType.ToString ());
				GameData.AddPurchaseOfType (magnetLevels [current_level].priceType);
				GameData.SaveToDisk ();
				return true;
			} else if (GameData.LoadCoin () < magnetLevels[current_level].price) {
				CurrentAffiliation = "Upgrades_Magnet";
				AskForCoinsPackage (magnetLevels[current_level].price);
			}
        } else if (magnetLevels[current_level].priceType == PriceType.Buck) {
            if (GameData.LoadBill() >= magnetLevels[current_level].price && players[carIndex].magnetLevel < magnetLevels.Length) {
                AddBills(-magnetLevels[current_level].price, "MagnetUpgrade");

                players[carIndex].magnetLevel += 1;
                GameData.SaveMagnetLevel(players[carIndex].magnetLevel, carIndex);

                GUIController.instance.SetUpgradeItemsCost();

                AlleTro.Bridge.logSoftCurrencyPurchase("pur_Upgrade_magnet_" + players[carIndex].name.Replace(" ", string.Empty).ToLower(), magnetLevels[current_level].price.ToString(), magnetLevels[current_level].priceType.ToString());
				GameData.AddPurchaseOfType(magnetLevels[current_level].priceType);
                GameData.SaveToDisk();
				return true;
			} else if (GameData.LoadBill () < magnetLevels[current_level].price) {
				CurrentAffiliation = "Upgrades_Magnet";
				AskForBillsPackage (magnetLevels[current_level].price);
			}
		}
		return false;
	}

	/// <summary>
	/// Multiplier version of UpgradeNitro over multScoreLevels, with the "Upgrades_Multiplier"
	/// affiliation for pack offers.
	/// </summary>
	public bool UpgradeMultScore ()
	{
		int current_level = GameData.LoadMultScoreLevel (carIndex);
		if(current_level >= multScoreLevels.Length) current_level = multScoreLevels.Length-1;
		if (multScoreLevels[current_level].priceType == PriceType.Coin) {
			if (GameData.LoadCoin () >= multScoreLevels[current_level].price && players[carIndex].multScoreLevel < multScoreLevels.Length) { 
				AddCoins (-multScoreLevels[current_level].price, "Upgrade_multiplier");
				
				players [carIndex].multScoreLevel += 1;
				GameData.SaveMultScoreLevel (players [carIndex].multScoreLevel, carIndex);
				
				GUIController.instance.SetUpgradeItemsCost ();
				
				AlleTro.Bridge.logSoftCurrencyPurchase ("pur_Upgrade_multiplier_" + players [carIndex].name.Replace (" ", string.Empty).ToLower (), multScoreLevels [current_level].price.ToString (), multScoreLevels [current_level].priceType.ToString ());
				GameData.AddPurchaseOfType (multScoreLevels [current_level].priceType);
				GameData.SaveToDisk ();
				return true;
			} else if (GameData.LoadCoin () < multScoreLevels[current_level].price) {
				CurrentAffiliation = "Upgrades_Multiplier";
				AskForCoinsPackage (multScoreLevels[current_level].price);
			}
        } else if (multScoreLevels[current_level].priceType == PriceType.Buck) {
            if (GameData.LoadBill() >= multScoreLevels[current_level].price && players[carIndex].multScoreLevel < multScoreLevels.Length) {
                AddBills(-multScoreLevels[current_level].price, "MultiplierUpgrade");

                players[carIndex].multScoreLevel += 1;
                GameData.SaveMultScoreLevel(players[carIndex].multScoreLevel, carIndex);

                GUIController.instance.SetUpgradeItemsCost();

                AlleTro.Bridge.logSoftCurrencyPurchase("pur_Upgrade_multiplier_" + players[carIndex].name.Replace(" ", string.Empty).ToLower(), multScoreLevels[current_level].price.ToString(), multScoreLevels[current_level].priceType.ToString());
				GameData.AddPurchaseOfType(multScoreLevels[current_level].priceType);
                GameData.SaveToDisk();
				return true;
			} else if (GameData.LoadBill () < multScoreLevels[current_level].price) {
				CurrentAffiliation = "Upgrades_Multiplier";
				AskForBillsPackage (multScoreLevels[current_level].price);
			}
		}
		return false;
	}

    /// <summary>
    /// Only charges for a box and logs it; the contents come from UseBox, which callers must call
    /// after a true result.
    /// </summary>
    public bool BuyBox()
    {
        if (box.priceType == PriceType.Coin)
        {
            if (GameData.LoadCoin() >= box.price)
            {
                AddCoins(-box.price, "Safe");
                AlleTro.Bridge.logSoftCurrencyPurchase("pur_MisterySafe", box.price.ToString(), "Coin");
                GameData.AddPurchaseOfType(PriceType.Coin);
                GameData.SaveToDisk();
                return true;
            }
            if (GameData.LoadCoin() < box.price)
            {
				CurrentAffiliation = "BuyBox";
                AskForCoinsPackage(box.price);
            }
        }
        else if (box.priceType == PriceType.Buck)
        {
            if (GameData.LoadBill() >= box.price)
            {
                AddBills(-box.price, "Safe");
                AlleTro.Bridge.logSoftCurrencyPurchase("pur_MisterySafe", box.price.ToString(), "Buck");
                GameData.AddPurchaseOfType(PriceType.Buck);
                GameData.SaveToDisk();
                return true;
            }
            if (GameData.LoadBill() < box.price)
            {
				CurrentAffiliation = "BuyBox";
                AskForBillsPackage(box.price);
            }
        }
        return false;
    }

    /// <summary>
    /// Rolls p in [0, 101] for the item type and n in [0, 99] for the tier. A consumable that has
    /// reached consumibleItemsMax is skipped and the roll falls through to the next threshold: with
    /// full shields, p = 10 gives impulses. The tiers cover n 0–35, 36–58, 59–76, 77–91 and 92–99,
    /// which is 36, 23, 18, 15 and 8 of the 100 values.
    /// </summary>
    public BoxItemInfo UseBox()
    {
		// Counts the box toward the active magic-box mission and saves the running total.
		if (Missions.instance.IsMissionKeyActive("USE_MAGIC_BOX"))
        {
			Missions.Instance.OnPlayerGetsMagicBox();
            GameData.SaveTotalMagicBoxes(Missions.Instance.TotalMagicBoxesObtained);
            GameData.SaveToDisk();
        }
        var output = new BoxItemInfo();
		float p = Random.Range(0f, 101f);
		int n = Random.Range(0, 100);
		if (p < 24f && shieldsOwned < GameController.Instance.consumibleItemsMax) {
            output.item = BoxItem.Shield;
			if (n < 36) {
                // The consumable amount is added on top of the current count, so the total can go
                // past consumibleItemsMax by up to four.
                output.amount = 1;
			} else if (n < 59) {
                output.amount = 2;
			} else if (n < 77) {
                output.amount = 3;
			} else if (n < 92) {
                output.amount = 4;
			} else {
                output.amount = 5;
			}
			AddShields (output.amount);
            //shield
		}
		else if (p < 48f && impulsesOwned < GameController.Instance.consumibleItemsMax) {
            output.item = BoxItem.Impulse;
			if (n < 36) {
                output.amount = 1;
			} else if (n < 59) {
                output.amount = 2;
			} else if (n < 77) {
                output.amount = 3;
			} else if (n < 92) {
                output.amount = 4;
			} else {
                output.amount = 5;
			}
			AddImpulses (output.amount);
            //impulse
		}
		else if (p < 72f && fullMultiplysOwned < GameController.Instance.consumibleItemsMax) {
            output.item = BoxItem.FullMultiply;
			if (n < 36) {
                output.amount = 1;
			} else if (n < 59) {
                output.amount = 2;
			} else if (n < 77) {
                output.amount = 3;
			} else if (n < 92) {
                output.amount = 4;
			} else {
                output.amount = 5;
			}
			AddFullMultiplys (output.amount);
            //full multiply
		}
		else if (p < 90.4) {
            output.item = BoxItem.Coin;
			if (n < 36) {
                output.amount = 200;
			} else if (n < 59) {
                output.amount = 500;
			} else if (n < 77) {
                output.amount = 1000;
			} else if (n < 92) {
                output.amount = 2500;
			} else {
                output.amount = 5000;
			}
			AddCoins (output.amount, "Safe");
            //coin
		}
		else if (p < 99.4) {
            output.item = BoxItem.Bill;
			if (n < 36) {
                output.amount = 1;
			} else if (n < 59) {
                output.amount = 3;
			} else if (n < 77) {
                output.amount = 5;
			} else if (n < 92) {
                output.amount = 7;
			} else {
                output.amount = 10;
			}
			AddBills (output.amount, "Safe");
            //bill
		}
		else if (p < 99.6 && !AllNonRealMoneyPlayerUnlocked ()) {
            output.item = BoxItem.Car;
			int random = 0;
			do {
				random = Random.Range (0, players.Length);
			} while(players [random].priceType == PriceType.RealMoney || IsPlayerUnlocked (random));
			UnlockCarBox (random);
            output.amount = random;
            //Unlock car
		}
		else if (p < 99.8 && !AllNonRealMoneySkinsUnlocked ()) {
            output.item = BoxItem.Skin;
			int random = 0;
						do {
				random = Random.Range (0, skins.Length);
			} while(skins[random].priceType == PriceType.RealMoney || IsSkinUnlocked (random));
			UnlockSkinBox (random);
            // amount holds the unlocked index, not a quantity.
            output.amount = random;
            //Unlock skin
		}
		else if (p < 99.9) {
            output.item = BoxItem.Superpack_Coins;
			output.amount = 50000;
			AddCoins (output.amount, "Safe");
            //50 000 coins
		} else {
            output.item = BoxItem.Superpack_Bills;
			output.amount = 100;
			AddBills (output.amount, "Safe");
            //100 Bills
		}
        return output;
    }

    /// <summary>
    /// At the carry cap it returns false before any price check, so no pack is offered; otherwise
    /// it follows the same coin or buck payment rule as the other buys.
    /// </summary>
    public bool BuyImpulse()
    {
        if (impulsesOwned >= GameController.Instance.consumibleItemsMax)
        {
            return false;
        }
        if (impulse.priceType == PriceType.Coin)
        {
            if (GameData.LoadCoin() >= impulse.price)
            {
                AddCoins(-impulse.price, "Item_SpeedBoost");
                AddImpulses(1);
                AlleTro.Bridge.logSoftCurrencyPurchase("pur_Item_SpeedBoost", impulse.price.ToString(), "Coin");
                GameData.AddPurchaseOfType(PriceType.Coin);
                GameData.SaveToDisk();
                return true;
            }
            if (GameData.LoadCoin() < impulse.price)
            {
				CurrentAffiliation = "BuyConsumibles_Impulse";
                AskForCoinsPackage(impulse.price);
            }
        }
        else if (impulse.priceType == PriceType.Buck)
        {
            if (GameData.LoadBill() >= impulse.price)
            {
                AddBills(-impulse.price, "Impulse");
                AddImpulses(1);
                AlleTro.Bridge.logSoftCurrencyPurchase("pur_Item_SpeedBoost", impulse.price.ToString(), "Buck");
                GameData.AddPurchaseOfType(PriceType.Buck);
                GameData.SaveToDisk();
                return true;
            }
            if (GameData.LoadBill() < impulse.price)
            {
				CurrentAffiliation = "BuyConsumibles_Impulse";
                AskForBillsPackage(impulse.price);
            }
        }
        return false;
    }

    /// <summary>
    /// Adds to the count, saves it and updates the on-screen amount; negative amounts are not
    /// checked.
    /// </summary>
    public void AddImpulses(int amount)
    {
        impulsesOwned += amount;
        GameData.SaveImpulses(impulsesOwned);
        GameData.SaveToDisk();
		GUIController.instance.SetImpulseAmount(impulsesOwned);
    }

    /// <summary>
    /// Marks an impulse in progress, then, if one is owned, waits for the consumables panel to
    /// close and the game to unpause before spending it. The flag is cleared one frame later;
    /// UseShield waits on it.
    /// </summary>
    public IEnumerator UseImpulse()
    {
        usingImpulse = true;
        if (instance.GetImpulsesOwned() > 0)
        {
            while (GUIController.instance.IsPanelConsumibles() || GameAttribute.gameAttribute.pause)
            {
                if (Time.timeScale == 0)
                {
                    yield return new WaitForFixedUpdate();
                }
                else
                {
                    yield return 0;
                }
            }
			// The logged count is the one before it is decremented.
			AlleTro.Bridge.logEventGoogleAnalytics("Item Used", "Impulse", "Owned: "+impulsesOwned.ToString());
            impulsesOwned--;
            GameData.SaveImpulses(impulsesOwned);
            GUIController.instance.SetImpulseAmount(impulsesOwned);
            GameData.SaveToDisk();
			if (Missions.instance.IsMissionKeyActive("USE_IMPULSE"))
            {
				Missions.Instance.OnPlayerUsesImpulse();
            }
            GameController.Instance.GetPlayerController().Impulse();
        }
        // One more frame passes before usingImpulse clears, even when nothing was owned.
        if (Time.timeScale == 0)
        {
            yield return new WaitForFixedUpdate();
        }
        else
        {
            yield return 0;
        }
        usingImpulse = false;
    }

    public bool IsUsingImpulse()
    {
        return usingImpulse;
    }

    /// <summary>
    /// Sets only the in-memory count; nothing is saved or shown.
    /// </summary>
    public void SetImpulsesOwned(int num)
    {
        impulsesOwned = num;
    }

    public int GetImpulsesOwned()
    {
        return impulsesOwned;
    }

    /// <summary>
    /// Shield version of BuyImpulse: same cap check first, then coin or buck payment.
    /// </summary>
    public bool BuyShield()
    {
        if (shieldsOwned >= GameController.Instance.consumibleItemsMax)
        {
            return false;
        }
        if (shield.priceType == PriceType.Coin)
        {
            if (GameData.LoadCoin() >= shield.price)
            {
                AddCoins(-shield.price, "Item_Shield");
                AddShields(1);
                AlleTro.Bridge.logSoftCurrencyPurchase("pur_Item_Shield", shield.price.ToString(), "Coin");
                GameData.AddPurchaseOfType(PriceType.Coin);
                GameData.SaveToDisk();
                return true;
            }
            if (GameData.LoadCoin() < shield.price)
            {
				CurrentAffiliation = "BuyConsumibles_Shield";
                AskForCoinsPackage(shield.price);
            }
        }
        else if (shield.priceType == PriceType.Buck)
        {
            if (GameData.LoadBill() >= shield.price)
            {
                AddBills(-shield.price, "Shield");
                AddShields(1);
                AlleTro.Bridge.logSoftCurrencyPurchase("pur_Item_Shield", shield.price.ToString(), "Buck");
                GameData.AddPurchaseOfType(PriceType.Buck);
                GameData.SaveToDisk();
                return true;
            }
            if (GameData.LoadBill() < shield.price)
            {
				CurrentAffiliation = "BuyConsumibles_Shield";
                AskForBillsPackage(shield.price);
            }
        }
        return false;
    }

    public void AddShields(int amount)
    {
        shieldsOwned += amount;
        GameData.SaveShields(shieldsOwned);
        GameData.SaveToDisk();
		GUIController.instance.SetShieldAmount(shieldsOwned);
    }

    /// <summary>
    /// In the tutorial the shield is applied without spending one. Otherwise it waits for the
    /// panel, the pause and any impulse still in progress before spending.
    /// </summary>
    public IEnumerator UseShield()
    {
        usingShield = true;
        if (GameController.Instance.IsDoingTutorial())
        {
            GUIController.instance.SetShieldAmount(shieldsOwned);
            GameController.Instance.GetPlayerController().Shield();
        }
        else if (instance.GetShieldsOwned() > 0)
        {

            while (GUIController.instance.IsPanelConsumibles() || GameAttribute.gameAttribute.pause || IsUsingImpulse())
            {
                if (Time.timeScale == 0)
                {
                    yield return new WaitForFixedUpdate();
                }
                else
                {
                    yield return 0;
                }
            }
			AlleTro.Bridge.logEventGoogleAnalytics("Item Used", "Shield", "Owned: "+shieldsOwned.ToString());
            shieldsOwned--;
            GameData.SaveShields(shieldsOwned);
            GUIController.instance.SetShieldAmount(shieldsOwned);
            GameData.SaveToDisk();
			if (Missions.instance.IsMissionKeyActive("USE_SHIELD"))
            {
				Missions.Instance.OnPlayerUsesShield();
            }
            GameController.Instance.GetPlayerController().Shield();
        }
        usingShield = false;
    }

    public bool IsUsingShield()
    {
        return usingShield;
    }

    public void SetShieldsOwned(int num)
    {
        shieldsOwned = num;
    }

    public int GetShieldsOwned()
    {
        return shieldsOwned;
    }

    /// <summary>
    /// Multiplier version of BuyImpulse, with the same cap check and payment rules.
    /// </summary>
    public bool BuyFullMultiply()
    {
        if (fullMultiplysOwned >= GameController.Instance.consumibleItemsMax)
        {
            return false;
        }
        if (fullMultiply.priceType == PriceType.Coin)
        {
            if (GameData.LoadCoin() >= fullMultiply.price)
            {
                AddCoins(-fullMultiply.price, "Item_Multiplier");
                AddFullMultiplys(1);
                AlleTro.Bridge.logSoftCurrencyPurchase("pur_Item_Multiplier", fullMultiply.price.ToString(), "Coin");
                GameData.AddPurchaseOfType(PriceType.Coin);
                GameData.SaveToDisk();
                return true;
            }
            if (GameData.LoadCoin() < fullMultiply.price)
            {
				CurrentAffiliation = "BuyConsumibles_Multiplier";
                AskForCoinsPackage(fullMultiply.price);
            }
        }
        else if (fullMultiply.priceType == PriceType.Buck)
        {
            if (GameData.LoadBill() >= fullMultiply.price)
            {
                AddBills(-fullMultiply.price, "Multiplier");
                AddFullMultiplys(1);
                AlleTro.Bridge.logSoftCurrencyPurchase("pur_Item_Multiplier", fullMultiply.price.ToString(), "Buck");
                GameData.AddPurchaseOfType(PriceType.Buck);
                GameData.SaveToDisk();
                return true;
            }
            if (GameData.LoadBill() < fullMultiply.price)
            {
				CurrentAffiliation = "BuyConsumibles_Multiplier";
                AskForBillsPackage(fullMultiply.price);
            }
        }
        return false;
    }

    public void AddFullMultiplys(int amount)
    {
		fullMultiplysOwned += amount;
        GameData.SaveFullMultiplys(fullMultiplysOwned);
        GameData.SaveToDisk();
        GUIController.instance.SetFullMultiplyAmount(fullMultiplysOwned);
    }

    /// <summary>
    /// Same wait and spend order as UseImpulse, but usingFullMultiply clears right after the spend,
    /// with no extra frame.
    /// </summary>
    public IEnumerator UseFullMultiply()
    {
        usingFullMultiply = true;
        if (instance.GetFullMultiplysOwned() > 0)
        {
            while (GUIController.instance.IsPanelConsumibles() || GameAttribute.gameAttribute.pause)
            {
                if (Time.timeScale == 0)
                {
                    yield return new WaitForFixedUpdate();
                }
                else
                {
                    yield return 0;
                }
            }
			AlleTro.Bridge.logEventGoogleAnalytics("Item Used", "Full Multiply", "Owned: "+fullMultiplysOwned.ToString());
            fullMultiplysOwned--;
            GameData.SaveFullMultiplys(fullMultiplysOwned);
            GUIController.instance.SetFullMultiplyAmount(fullMultiplysOwned);
            GameData.SaveToDisk();
			if (Missions.instance.IsMissionKeyActive("USE_FULLMULTIPLY"))
            {
				Missions.Instance.OnPlayerUsesFullMultiply();
            }
            GameController.Instance.GetPlayerController().FullMultiply();
        }
        usingFullMultiply = false;
    }

    public bool IsUsingFullMultiply()
    {
        return usingFullMultiply;
    }

    public void SetFullMultiplysOwned(int num)
    {
        fullMultiplysOwned = num;
    }

    public int GetFullMultiplysOwned()
    {
        return fullMultiplysOwned;
    }

	/// <summary>
	/// Renames the chaser object and disables its follow controller until the run begins.
	/// </summary>
	void InitEnemyFollow ()
	{
		enemyFollow.name = "EnemyFollow";
		enemyFollow.GetComponent<ControllerEnemyFollow> ().enabled = false;
	}

	/// <summary>
	/// Shows the chaser 5 units behind its parent's origin; StopCoroutine by name only stops
	/// coroutines started under those names.
	/// </summary>
	public void StartEnemyAnimation ()
	{
		enemyAnim = true;
		enemyFollow.SetActive (true);
		
		StopCoroutine ("WaitInput");
		StopCoroutine ("MoveToCar");
		
		enemyFollow.transform.localPosition = new Vector3 (0, 0, -5f);
		enemyFollow.transform.localRotation = Quaternion.Euler (0, 0, 0);
		
	}

	/// <summary>
	/// Leaves menu mode: spring and light effects stop, every coroutine on this component stops,
	/// and the vehicle and chaser headlights follow the time of day before the intro animations
	/// start.
	/// </summary>
	public void StartAnimation ()
	{
		anim = true;
		camSpring = false;
		lightsMM = false;
		// This also cancels InitParticles if its start delay is still running.
		StopAllCoroutines ();

		players [carIndex].player.GetComponent<Controller> ().TurnPoliceLightsOff ();
		players [carIndex].player.GetComponent<AnimatorController> ().CharacterRun ();
		if (SettingMaterial.instance.IsNight ()) {
			players [carIndex].player.GetComponent<Controller> ().TurnHeadLightsOn ();
			enemyFollow.GetComponent<ControllerEnemyFollow> ().TurnHeadLightsOn ();
		} else {
			players [carIndex].player.GetComponent<Controller> ().TurnHeadLightsOff ();
			enemyFollow.GetComponent<ControllerEnemyFollow> ().TurnHeadLightsOff ();
		}
		CameraFollow.instace.GetComponent<Animation> ().Play ("Ini");
		for (int i = 0; i < bankDoors.Length; i++) {
			bankDoors [i].Play ();
		}
		for (int i = 0; i < bankPolices.Length; i++) {
			bankPolices [i].Play ();
		}
		
		if (GameController.Instance.GetPlayerController () != null) {
			GameController.Instance.GetPlayerController ().DisablePilot ();
		}


	}

	/// <summary>
	/// Restarts the run pose without restarting lights, camera animation or coroutines.
	/// </summary>
	public void ResetAnimation ()
	{
		anim = true;
		camSpring = false;
		players [carIndex].player.GetComponent<AnimatorController> ().CharacterRun ();
	}

	public void EndEnemyAnimation ()
	{
		enemyAnim = false;
	}

	public void EndAnimation ()
	{
		anim = false;
		CameraFollow.instace.GetComponent<Animation> ().Stop ();
	}

	public bool IsEnemyAnimation ()
	{
		return enemyAnim;
	}

	public bool IsAnimation ()
	{
		return anim;
	}

	public void BuyNoAds ()
	{
        GameController.Instance.noAds = true;
		GameData.SaveNoAds (true);
		GameData.SaveToDisk ();
	}

	public void RefundNoAds ()
	{
		GameController.Instance.noAds = false;
		GameData.SaveNoAds (false);
		GameData.SaveToDisk ();
	}

	public void BuyCoinsx2 ()
	{
		GameController.Instance.coinsx2 = true;
		GameData.SaveCoinsx2 (true);
		GameData.SaveToDisk ();
	}

	public void RefundCoinsx2 ()
	{
		GameController.Instance.coinsx2 = false;
		GameData.SaveCoinsx2 (false);
		GameData.SaveToDisk ();
	}

	/// <summary>
	/// Linear search by Id; returns null when no pack matches.
	/// </summary>
	public Purchases.Pack GetPackWithId (string id) 
    {
        var i = 0;
        while (i < packs.Length && packs[i].Id != id) i++;
        return i < packs.Length ? packs[i] : null;
    }

	/// <summary>
	/// Unlocked if the pack itself is recorded as bought, or if both its first vehicle and first
	/// character are already owned.
	/// </summary>
	public bool IsStarterPackUnlocked() 
    {
        var packId = "com.calvonia.dirtbikesurvival.packstarter";
        var pack = GetPackWithId(packId);
        return (GameData.IsPackUnlocked(pack.GameDataId) 
              || (GetVehicleById(pack.UnlockableVehiclesId[0]).isUnLock
		          && GetCharacterById(pack.UnlockableCharactersId[0]).isUnLock));
    }

    /// <summary>
    /// Plays the buy sound first; an id not found in buyCoinsIds adds nothing, and the event is
    /// logged under the current affiliation.
    /// </summary>
    public void BuyPackCoins(string packId)
    {
        SoundManager.Instance.Play("BuyClick");
        var i = 0;
        while (i < buyCoinsIds.Length && buyCoinsIds[i] != packId) i++;
        if (i < buyCoinsIds.Length) {
			AlleTro.Bridge.logRealMoneyPurchase("Coins_"+buyCoinsAmount [i], 1, CurrentAffiliation, AlleTro.Bridge.getProductLocalizedPrice(packId));
			AddCoins (buyCoinsAmount [i], "CoinPack");
        }
    }
    /// <summary>
    /// After crediting bills, a pending save-me purchase resumes the save-me flow if the player is
    /// still in a run with no lives left.
    /// </summary>
    public void BuyPackBills(string packId)
    {
        SoundManager.Instance.Play("BuyClick");
        var i = 0;
        while (i < buyBucksIds.Length && buyBucksIds[i] != packId) i++;
        if (i < buyBucksIds.Length) {
			AlleTro.Bridge.logRealMoneyPurchase("Bucks_"+buyBillsAmount [i], 1, CurrentAffiliation, AlleTro.Bridge.getProductLocalizedPrice(packId));
			AddBills (buyBillsAmount [i], "BuckPack");
		}

		if (GameData.LoadBuyingNutsFromSaveMe ()) {
			GameData.SaveBuyingNutsFromSaveMe (false);
			if (GameController.Instance.IsPlaying() && GameAttribute.gameAttribute.life <= 0) {
				// Invoke uses the method name as a string, so a rename of DoSaveMe would break
				// this call without a compile error.
				Invoke ("DoSaveMe", 0.1f);
			}
		}
    }

	/// <summary>
	/// Coin and Buck vehicles show their number. RealMoney vehicles show the store's localized
	/// price on mobile when the store is ready; elsewhere they get the placeholder from
	/// setDefaultPriceForVehicles.
	/// </summary>
	public void LoadVehiclePrices(){
		foreach (var car in instance.players) {
			if (car.priceType != PriceType.RealMoney) {
				car.priceText = "" + car.price;
			}
		}
		// On mobile without a ready store, a load is requested and placeholders fill in until this
		// runs again.
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
			if (AlleTro.Bridge.IsStoreLoaded && AlleTro.Bridge.IsConnected) {
				foreach (var car in instance.players) {
					if (car.priceType == PriceType.RealMoney) {
						car.priceText = AlleTro.Bridge.getProductLocalizedPrice(car.productId);
					}
				}
			} else {
				AlleTro.Bridge.loadStore ();
				setDefaultPriceForVehicles ();
			}
		} else {
			setDefaultPriceForVehicles();
		}
	}

	/// <summary>
	/// A price of -1 marks a RealMoney vehicle whose store price is not known.
	/// </summary>
	private void setDefaultPriceForVehicles()
	{
		foreach (var car in instance.players) {
			if (car.priceType == PriceType.RealMoney) {
				car.price = -1;
				car.priceText = "BUY";
			}
		}
	}

	/// <summary>
	/// Skin version of LoadVehiclePrices, with the same platform and store rules.
	/// </summary>
	public void LoadCharacterPrices(){
		for (int i = 0; i < skins.Length; i++) {
            var s = skins [i];
			if (s.priceType != PriceType.RealMoney) {
				s.priceText = "" + s.price;
			}
		}
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
			if (AlleTro.Bridge.IsStoreLoaded && AlleTro.Bridge.IsConnected) {
				foreach (var character in skins) {
					if (character.priceType == PriceType.RealMoney) {
						character.priceText = AlleTro.Bridge.getProductLocalizedPrice (character.productId);
					}
				}
			} else {
				AlleTro.Bridge.loadStore ();
				setDefaultPriceForCharacters ();
			}
		} else {
			setDefaultPriceForCharacters();
		}
	}

	private void setDefaultPriceForCharacters()
	{
		foreach (var character in skins) {
			if (character.priceType == PriceType.RealMoney) {
				character.priceText = "BUY";
				character.price = -1;
			}
		}
	}

	/// <summary>
	/// Restarts the save-me countdown, then runs the save-me button handler.
	/// </summary>
	private void DoSaveMe(){
		GameController.Instance.ResumeSaveMeCountDown ();
		GUICallbacks.instance.OnClickGPSaveMe ();
	}

	/// <summary>
	/// On mobile this shows a rewarded ad and adds no coins itself; if the first call returns
	/// false, the ad is requested again and a dialog opens. Other platforms grant freeCoins at
	/// once.
	/// </summary>
	public void FreeCoins (){
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer){
			if (AppEventHandler.showAdMobRewardedAd ()) {
				AlleTro.Bridge.logEventGoogleAnalytics ("Ads", "Show Rewarded", "free-coins");
			} else {
				AppEventHandler.showAdMobRewardedAd();
				AlleTro.Bridge.logEventGoogleAnalytics ("Ads", "Show Rewarded", "free-coins");
				Dialog.Create (Missions.instance.GetLanguageSource ().GetTermTranslation ("TEXTOS/TEXTO_27"), Missions.instance.GetLanguageSource ().GetTermTranslation ("TEXTOS/TEXTO_28"));
			}
		}else{
			SoundManager.Instance.Play ("BuyClick");
			AddCoins (freeCoins, "FreeCoins");
		}
	}

	/// <summary>
	/// Same ad flow as FreeCoins; on other platforms the box opens at once through UseFreeBox.
	/// </summary>
	public void FreeBox (){
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer){
			if (AppEventHandler.showAdMobRewardedAd ()) {
				AlleTro.Bridge.logEventGoogleAnalytics ("Ads", "Show Rewarded", "free-box");
				Debug.Log("Anuncio: Rewarded en FreeBox");
			} else {
				AppEventHandler.showAdMobRewardedAd();
				Debug.Log("Anuncio: Rewarded en FreeBox");
				AlleTro.Bridge.logEventGoogleAnalytics ("Ads", "Show Rewarded", "free-box");
				Dialog.Create (Missions.instance.GetLanguageSource ().GetTermTranslation ("TEXTOS/TEXTO_27"), Missions.instance.GetLanguageSource ().GetTermTranslation ("TEXTOS/TEXTO_28"));
			}
		}else{
			SoundManager.Instance.Play ("BuyClick");
			UseFreeBox ();
		}
	}

	/// <summary>
	/// Counts the box, stores when it was used (the time the wait is measured from), opens the
	/// reward panel and disables the free box button.
	/// </summary>
	public void UseFreeBox ()
	{
		GameData.SaveFreeBoxCount (GameData.LoadFreeBoxCount () + 1);
		GameData.SaveFreeBoxUsedTime ();
		GUIController.instance.OpenPanelReward (GUIController.RewardType.Box);
		GUIController.instance.DisableFreeBoxBtt ();
	}

	/// <summary>
	/// Stores the reset time and zeroes the count, so maxFreeBoxes boxes can be taken again.
	/// </summary>
	public void ResetFreeBox ()
	{
		GameData.SaveFreeBoxResetTime ();
		GameData.SaveFreeBoxCount (0);
	}

	/// <summary>
	/// The saved value is read as ticks: a box used at 10:00 with a 30-minute wait gives 10:30.
	/// </summary>
	public System.DateTime GetNextFreeBoxTime ()
	{
		return new System.DateTime(GameData.LoadFreeBoxUsedTime()).AddMinutes(freeBoxWaitPeriod);
	}

	/// <summary>
	/// True once the current UTC ticks pass that time.
	/// </summary>
	public bool IsFreeBoxUsableTime ()
	{
		return System.DateTime.UtcNow.Ticks > GetNextFreeBoxTime().Ticks;
	}

	public bool MaxFreeBoxes ()
	{
		return GameData.LoadFreeBoxCount () >= instance.maxFreeBoxes;
	}

	/// <summary>
	/// Needs both a count below maxFreeBoxes and the wait time passed.
	/// </summary>
	public bool IsFreeBoxAvailable ()
	{
		return GameData.LoadFreeBoxCount () < instance.maxFreeBoxes && instance.IsFreeBoxUsableTime ();
	}

	public System.DateTime GetNextFreeBoxResetTime ()
	{
		return new System.DateTime (GameData.LoadFreeBoxResetTime ()).AddHours (freeBoxResetPeriod);
	}

	/// <summary>
	/// A stored reset time of 0 counts as due, so the first check always allows a reset.
	/// </summary>
	public bool IsFreeBoxResetTime ()
	{
		return (0 == GameData.LoadFreeBoxResetTime ()) || (System.DateTime.UtcNow.Ticks > GetNextFreeBoxResetTime ().Ticks);
	}

	/// <summary>
	/// On mobile a shown ad pauses the save-me countdown; on other platforms the completion
	/// callback runs directly.
	/// </summary>
	public void FreeSaveMe (){
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer){
			if (AppEventHandler.showAdMobRewardedAd ()) {
				Debug.Log("Anuncio: Rewarded en save me");
				GameController.Instance.PauseSaveMeCountDown ();
				AlleTro.Bridge.logEventGoogleAnalytics ("Ads", "Show Rewarded", "save-me");
			} else {
				Dialog.Create (Missions.instance.GetLanguageSource ().GetTermTranslation ("TEXTOS/TEXTO_27"), Missions.instance.GetLanguageSource ().GetTermTranslation ("TEXTOS/TEXTO_28"));
			}
		}else{
			GUICallbacks.instance.OnGPSaveMeVideoComplete ();
		}
	}

	/// <summary>
	/// Saves the new balance, refreshes the UI and logs the change. The "+#;-#;+0" format gives
	/// "+200", "-150" or "+0", so a box prize logs "Safe+200".
	/// </summary>
	public void AddCoins (int amount, string concept)
	{
		GameData.SaveCoin (GameData.LoadCoin () + amount);
		GameData.SaveToDisk ();
		GUIController.instance.SetTotalCoins (GameData.LoadCoin ());
		AlleTro.Bridge.logEventGoogleAnalytics ("CoinsBalanceChange", concept+amount.ToString("+#;-#;+0"), GameData.LoadCoin ().ToString ());
	}
	
	/// <summary>
	/// Bill version of AddCoins, logged as a bucks balance change.
	/// </summary>
	public void AddBills (int amount, string concept)
	{
		GameData.SaveBill (GameData.LoadBill () + amount);
		GameData.SaveToDisk ();
		GUIController.instance.SetTotalBills (GameData.LoadBill ());
		AlleTro.Bridge.logEventGoogleAnalytics ("BucksBalanceChange", concept + amount.ToString ("+#;-#;+0"), GameData.LoadBill ().ToString ());
    }

    public GameObject GetPlayer ()
	{
		return players [carIndex].player;
	}

	public GameObject GetEnemy ()
	{
		return enemyFollow;
	}
	
	public int GetSelectedCar ()
	{
		return carIndex;
	}
	
	public Texture GetSkin ()
	{
		return skins [skinIndex].skin;
	}
	
	public int GetSelectedSkin ()
	{
		return skinIndex;
	}

	/// <summary>
	/// Enables the pilot on every vehicle, not only the selected one.
	/// </summary>
	public void EnablePilots ()
	{
		for (int i = 0; i < players.Length; i++) {
			Controller p = players [i].player.GetComponent<Controller> ();
			p.EnablePilot ();
		}
	}
	
	public void DisablePilots ()
	{
		for (int i = 0; i < players.Length; i++) {
			Controller p = players [i].player.GetComponent<Controller> ();
			p.DisablePilot ();
		}
	}

	public void EnablePilot (int i)
	{
		Controller p = players [i].player.GetComponent<Controller> ();
		p.EnablePilot ();
	}
	
	public void DisablePilot (int i)
	{
		Controller p = players [i].player.GetComponent<Controller> ();
		p.DisablePilot ();
	}

	public void ShowSidewalksBehind ()
	{
		sidewalksBehind.SetActive (true);
		buildingsBehind.SetActive (false);
	}

	public void ShowBuildingsBehind ()
	{
		sidewalksBehind.SetActive (false);
		buildingsBehind.SetActive (true);
	}

	/// <summary>
	/// Blinks the selected vehicle's police lights: on for 1 second, off for 3. The current state
	/// is applied again every frame so it holds.
	/// </summary>
	void PlayerPoliceLights ()
	{
		if (policeLightsOn) {
			if (Time.time - policeLightsTime > 1f) {
				players [carIndex].player.GetComponent<Controller> ().TurnPoliceLightsOff ();
				policeLightsOn = false;
				policeLightsTime = Time.time;
			} else {
				players [carIndex].player.GetComponent<Controller> ().TurnPoliceLightsOn ();
			}
		} else {
			if (Time.time - policeLightsTime > 3f) {
				players [carIndex].player.GetComponent<Controller> ().TurnPoliceLightsOn ();
				policeLightsOn = true;
				policeLightsTime = Time.time;
			} else {
				players [carIndex].player.GetComponent<Controller> ().TurnPoliceLightsOff ();
			}
		}
	}

	/// <summary>
	/// Same cycle as the police lights, but the on and off durations come from the vehicle
	/// Controller's headLightsOn and headLightsOff fields.
	/// </summary>
	void PlayerHeadLights ()
	{
		Controller player= players [carIndex].player.GetComponent<Controller> ();
		if (headLightsOn) {
			if (Time.time - headLightsTime > player.headLightsOn) {
				player.TurnHeadLightsOff ();
				headLightsOn = false;
				headLightsTime = Time.time;
			} else {
				player.TurnHeadLightsOn ();
			}
		} else {
			if (Time.time - headLightsTime > player.headLightsOff) {
				player.TurnHeadLightsOn ();
				headLightsOn = true;
				headLightsTime = Time.time;
			} else {
				player.TurnHeadLightsOff ();
			}
		}
	}

}
