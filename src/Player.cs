/*
 * Drives the player-controlled creature: joystick input moves and turns it each physics step
 * inside the city bounds, trigger contacts make it eat buildings and other entities, and kills
 * feed a timed killing-spree announcer. It extends GameplayEntity and overrides its eat, eaten,
 * respawn, reset and level-up steps to add UI, sound, vibration, analytics and camera handling.
 * MovePlayer must run before play so the clamp bounds are read from BlockManager. Being eaten
 * hides the body and shows poopCharacter, then either respawns after five seconds in Classic mode
 * or ends the game in Battle mode.
 */
using System;
using LormeRel.Gameplay;
using UnityEngine;
using LormeRel.City;
using LormeRel.Input;

public class Player : GameplayEntity
{
	[Header("--- Player Variables ---")]
	public Rigidbody rigidBody;
	bool isWalking = false;
	public float movementSpeed = 4.0f;
	public float rotSpeed = 4.0f;
	Vector2 inputMovement;
	float defaultY;
	/// <summary>
	/// Animator "Motion" value: it rises by elapsed time while moving and is capped at 1, so it
	/// reaches full walk after one second of steady input and drops to 0 as soon as input stops.
	/// </summary>
	public float currentBlend = 0f;
	SmoothFollow smoothFollow;
	public CapsuleCollider playerCollider;
	/// <summary>
	/// City bounds copied in MovePlayer; until then all four are 0.
	/// </summary>
	float minX, maxX, minZ, maxZ;
	public int kills;
	public int deaths;

	//Color and temp display
	public Material eatenMaterial;
	Material startingMaterial;
	public int levelExp;
	public int lastLevelExp;

	//effect variables
	public GameObject poopCharacter;
	public ParticleSystem smokeEffect;

	/// <summary>
	/// Seconds allowed between kills before the spree count returns to 0.
	/// </summary>
	public float killingSpreeTimer = 5;
	int killingSpreeCount = 0;

	void Start()
	{
		// Needs rigidBody assigned in the Inspector; the call then resolves the Rigidbody on that
		// same object.
		rigidBody = rigidBody.GetComponent<Rigidbody>();
		defaultY = transform.position.y;
		VirtualJoystick.SendMovement += InputMovement;

		LoadSkin(SaveManager.instance.GetCharacterNum(), SaveManager.instance.GetSkinName());
		
		if(perspectiveCam == null)
		{
			perspectiveCam = Camera.main.gameObject.GetComponent<PerspectiveCamera>();
		}

		if (smoothFollow == null)
		{
			smoothFollow = Camera.main.gameObject.GetComponent<SmoothFollow>();
		}
	}

	void InputMovement (Vector2 value)
	{
		inputMovement = value;
	}

	void FixedUpdate ()
	{		
		// active is cleared by TogglePlayerLock(true), which freezes movement while joystick input
		// keeps being recorded.
		if(!active)
		{
			return;
		}

		MoveCharacter (inputMovement);
	}

	public void TogglePlayerLock(bool state)
	{
		active = !state;
		ResetAnimations();
	}

	void MoveCharacter (Vector2 value)
	{	
		isWalking = false;
		Vector3 movementDirection = new Vector3(value.x, 0, value.y);
		
		if (movementDirection != Vector3.zero)
		{
			Quaternion rotationVal = Quaternion.LookRotation(movementDirection);
			// Slerp covers only part of the angle each step, so the turn eases toward the stick
			// direction instead of snapping.
			transform.rotation = Quaternion.Slerp(transform.rotation, rotationVal, rotSpeed * Time.deltaTime);
			// Moves by the inherited speed, which LevelUp raises, along world axes so stick X and
			// Y map straight to world X and Z.
			transform.Translate(movementDirection * speed * Time.deltaTime, Space.World);
			// Forces y to 0 so the character stays on one plane whatever the translation did.
			transform.position = new Vector3(transform.position.x, 0, transform.position.z);

			isWalking = true;
			ClampPosition();
			currentBlend += Time.deltaTime;
			currentBlend = Mathf.Min(1f, currentBlend);
		}
		else
		{
			currentBlend = 0f;
		}

		animator.SetFloat("Motion", currentBlend);
	}

	public void MovePlayer(Vector3 newLocation, Vector3 newRotation, bool playing)
	{
		transform.position = newLocation;
		transform.eulerAngles = newRotation;

		minX = BlockManager.instance.minXBounds;
		maxX = BlockManager.instance.maxXbounds;
		minZ = BlockManager.instance.minZbounds;
		maxZ = BlockManager.instance.maxZBounds;

		if(playing)
		{
			// When playing, StartingMotion(5) runs; otherwise the Hello animation plays. Respawn
			// and ResetEntity then restore visibility and stats.
			StartingMotion(5);
		}
		else
		{
			animator.SetBool("Hello", true);
		}
		
		Respawn();
		ResetEntity();
	}

	void ClampPosition()
	{
		// Insets each bound by the collider radius so the capsule's edge, not its centre, stops at
		// the limit; with minX 0, maxX 100 and radius 1, x stays within 1 to 99.
		transform.position = new Vector3(Mathf.Clamp(transform.position.x, minX + playerCollider.radius, maxX - playerCollider.radius), transform.position.y, Mathf.Clamp(transform.position.z, minZ + playerCollider.radius, maxZ - playerCollider.radius));
	}

	void PickSkin()
	{
		int skinIndex;

		if (SaveManager.instance.GetCharacterNum() == 0)
		{
			skinIndex = UnityEngine.Random.Range(0, SkinManager.instance.gulpieSkins.Count);

			for (int i = 0; i < entityRenderers.Count; i++)
			{
				entityRenderers[i].material = SkinManager.instance.gulpieSkins[skinIndex].skinMaterial;
			}
		}
		else if (SaveManager.instance.GetCharacterNum() == 1)
		{
			skinIndex = UnityEngine.Random.Range(0, SkinManager.instance.dinoSkins.Count);

			for (int i = 0; i < entityRenderers.Count; i++)
			{
				entityRenderers[i].material = SkinManager.instance.dinoSkins[skinIndex].skinMaterial;
			}
		}
	}

	public void LoadSkin(int characterNum, string skinName)
	{
		SelectCharacter(characterNum);
		SetSkin(SkinManager.instance.GetSkin(characterNum, skinName));
		// startingMaterial remembers the current skin; this only reads the saved choice, while
		// SetSkin below also writes it to SaveManager.
		startingMaterial = SkinManager.instance.GetSkin(characterNum, skinName);
	}

	public void SetSkin(int characterNum, string skinName, Material skinMat)
	{
		SelectCharacter(characterNum);
		SetSkin(skinMat);
		SaveManager.instance.SetCharacterNum(characterNum);
		SaveManager.instance.SetSkinName(skinName);
		startingMaterial = skinMat;
	}

	void CheckKillCounter(string entityKilled)
	{
		// Cancelling the pending reset and rescheduling it after the switch gives the spree a
		// sliding window: each kill within killingSpreeTimer seconds of the last extends it.
		CancelInvoke("ResetKillCounter");
		killingSpreeCount++;

		UIReference.instance.DisplayKill("You killed: " + entityKilled);

		switch(killingSpreeCount)
		{
			case 1:
				if(GameplayManager.instance.CheckFirstBlood())
				{
					UIReference.instance.DisplayKillingSpree("First Blood!");
					AudioManager.instance.PlaySFX("FirstBlood");
				}
				else
				{
					// Range(0, 15) yields 0 to 14: FirstKill1 and FirstKill2 each play on 5 of 15
					// rolls, ShutDown1 on 2 and ShutDown2 on 3.
					int roll = UnityEngine.Random.Range(0, 15);
					if(roll < 5)
					{
						AudioManager.instance.PlaySFX("FirstKill1");
					}
					else if(roll >= 5 && roll < 10)
					{	
						AudioManager.instance.PlaySFX("FirstKill2");
					}
					else if(roll >= 10 && roll < 12)
					{
						AudioManager.instance.PlaySFX("ShutDown1");
					}
					else
					{
						AudioManager.instance.PlaySFX("ShutDown2");
					}
				}
				break;
			case 2:
				UIReference.instance.DisplayKillingSpree("Double Kill!");
				// Range(0, 10) yields 0 to 9, so the first clip plays on 6 to 9, four times in
				// ten.
				if(UnityEngine.Random.Range(0, 10) > 5)
				{
					AudioManager.instance.PlaySFX("DoubleKill1");
				}
				else
				{
					AudioManager.instance.PlaySFX("DoubleKill2");
				}				
				break;
			case 3:
				UIReference.instance.DisplayKillingSpree("Triple Kill!");
				if(UnityEngine.Random.Range(0, 10) > 5)
				{
					AudioManager.instance.PlaySFX("TripleKill1");
				}
				else
				{
					AudioManager.instance.PlaySFX("TripleKill2");
				}				
				break;
			case 4:
				UIReference.instance.DisplayKillingSpree("Quadra Kill!");
				if(UnityEngine.Random.Range(0, 10) > 5)
				{
					AudioManager.instance.PlaySFX("QuadraKill1");
				}
				else
				{
					AudioManager.instance.PlaySFX("QuadraKill2");
				}			
				break;
			case 5:
				UIReference.instance.DisplayKillingSpree("PENTA Kill!");
				if(UnityEngine.Random.Range(0, 10) > 5)
				{
					AudioManager.instance.PlaySFX("PentaKill1");	
				}
				else
				{
					AudioManager.instance.PlaySFX("PentaKill2");	
				}			
				break;
			// The sixth and every later kill in one spree falls here.
			default:
				UIReference.instance.DisplayKillingSpree("Legendary Kill!");		
				AudioManager.instance.PlaySFX("LegendaryKill");	
				break;
		}
		Invoke("ResetKillCounter", killingSpreeTimer);
	}

	void ResetKillCounter()
	{
		killingSpreeCount = 0;
	}

	#region Overwrite Methods
		protected override void EatBuilding(BuildingEntity building)
		{
			// Buildings above the current level are ignored and stay in place; OnTriggerStay keeps
			// retrying while they are touched.
			if(building.buildingLvl > currentLevel)
			{
				return;
			}

			base.EatBuilding(building);
			UIReference.instance.DisplayXp(building.buildingBounty);
		}

		protected override void Eaten(GameplayEntity gameplayEntity)
		{
			deaths++;
			// OnSwallowed is attached before base.Eaten and runs when the base class raises
			// eatTrigger.
			eatTrigger += OnSwallowed;

			base.Eaten(gameplayEntity);
			// The camera follows the eater until OnSwallowed points it back at the player.
			smoothFollow.target = gameplayEntity.transform;			
		}

		void OnSwallowed()
		{
			smokeEffect.Play();
			for (int i = 0; i < entityColliders.Count; i++)
			{
				entityColliders[i].enabled = false;
			}

			for (int i = 0; i < faceRenderers.Count; i++)
			{
				faceRenderers[i].enabled = false;
			}

			for (int i = 0; i < entityRenderers.Count; i++)
			{
				entityRenderers[i].enabled = false;
			}

			poopCharacter.SetActive(true);

			// Classic mode shows the eaten screen for 5 seconds and schedules Respawn to match;
			// Battle mode ends the match and moves to GameOver instead.
			if(GameplayManager.instance.gameMode == GameMode.Classic)
			{
				UIReference.instance.GetEaten(eatenBy, 5);
				Invoke("Respawn", 5f);
			}
			else if(GameplayManager.instance.gameMode == GameMode.Battle)
			{
				GameplayManager.instance.StopBattleMode();
				StateManager.instance.ChangeState(AppState.GameOver);
			}

			if(GameplayManager.instance.gameMode == GameMode.Battle)
			{
				AmplitudeManager.instance.LogEvent("Player_Eaten_Battle_Mode");
			}
			else if(GameplayManager.instance.gameMode == GameMode.Classic)
			{
				AmplitudeManager.instance.LogEvent("Player_Eaten_Classic_Mode");
			}

			// Returns the camera to the player after Eaten pointed it at the eater.
			smoothFollow.target = transform;
		}

		protected override void Respawn()
		{
			// Smoke only plays during GamePlay, so resets in other states restore the body without
			// the effect.
			if(StateManager.instance.currentState == AppState.GamePlay)
			{
				smokeEffect.Play();
			}

			poopCharacter.SetActive(false);

			for (int i = 0; i < faceRenderers.Count; i++)
			{
				faceRenderers[i].enabled = true;
			}

			for (int i = 0; i < entityColliders.Count; i++)
			{
				entityColliders[i].enabled = true;
			}

			for (int i = 0; i < entityRenderers.Count; i++)
			{
				entityRenderers[i].enabled = true;
			}

			if(GameplayManager.instance.gameMode == GameMode.Classic)
			{
				UIReference.instance.DisableEatenScreen();
			}

			// Clearing these lets the player be eaten again and empties the eater name that was
			// passed to the eaten screen.
			getEaten = false;
			eatenBy = "";
		}

		protected override void EatEntity(GameplayEntity ent)
		{
			if(!active)
			{
				return;
			}

			if(!ent.canBeEaten)
			{
				return;
			}
            base.EatEntity(ent);

            // The kill counts only when the player outranks the target, checked after
            // base.EatEntity has run.
            if (currentLevel > ent.currentLevel)
			{
				kills += 1;
				GameplayManager.instance.UpdateKills(kills);
				CheckKillCounter(ent.entityName);

				if(GameplayManager.instance.gameMode == GameMode.Battle)
				{
					AmplitudeManager.instance.LogEvent("Player_Kills_Opponent_Battle_Mode");
				}
				else if(GameplayManager.instance.gameMode == GameMode.Classic)
				{
					AmplitudeManager.instance.LogEvent("Player_Kills_Opponent_Classic_Mode");
				}
			}
		}

		public override void ResetEntity()
		{		
			base.ResetEntity();

			poopCharacter.SetActive(false);

			// expLevels is indexed by currentLevel - 1, so currentLevel must be at least 1.
			// levelExp is the experience span of the current level: targetExp 300 with
			// expLevels[currentLevel - 1] at 100 gives 200.
			lastLevelExp = GameplayManager.instance.expLevels[currentLevel - 1];
			levelExp = targetExp - lastLevelExp;

			kills = 0;
			deaths = 0;

			// Cancels every pending Invoke on this component, including a queued Respawn and
			// ResetKillCounter.
			CancelInvoke();
		}

		protected override void LevelUp()
		{
			base.LevelUp();
			
			// At max level only the base level-up runs, with no vibration, speed gain or UI
			// update.
			if (currentLevel >= maxLevel)
			{
				return;
			}

			if (SaveManager.instance.GetVibration() && StateManager.instance.currentState == AppState.GamePlay)
			{
				Handheld.Vibrate();
			}

			lastLevelExp = GameplayManager.instance.expLevels[currentLevel - 1];
			levelExp = targetExp - lastLevelExp;
			// Compounds per level: three level-ups give 1.1³, about 1.33 times the speed.
			speed *= 1.1f;
			UIReference.instance.LevelUp();
		}
		#endregion

		void OnTriggerEnter(Collider other)
		{
			// Buildings are checked first, so an object carrying both components is treated only
			// as a building.
			BuildingEntity entity = other.GetComponent<BuildingEntity>();
			if (entity)
			{
				EatBuilding(entity);
				return;
			}

			GameplayEntity ent = other.GetComponent<GameplayEntity>();
			if (ent)
			{
				EatEntity(ent);
			}
		}

		/// <summary>
		/// Repeats the checks every physics step while overlapping, so something too big at first
		/// contact is eaten once the player has levelled up enough.
		/// </summary>
		void OnTriggerStay(Collider other)
		{
			BuildingEntity entity = other.GetComponent<BuildingEntity>();
			if (entity)
			{
				EatBuilding(entity);
			}
			else
			{
				GameplayEntity ent = other.GetComponent<GameplayEntity>();
				if (ent)
				{
					EatEntity(ent);
				}
			}
		}
}
