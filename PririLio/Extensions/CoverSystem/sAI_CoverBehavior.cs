using UnityEngine;

using PririLio.Core;
using PririLio.Extensions.CoverSystem;

namespace PririLio.Extensions.CoverSystem {
	/// <summary>
	/// PririLio Extension CoverSystem. This extension adds a cover tactic to PririLio's arsenal! Although this extension cannot determine
	/// if cover be useful, its unique function is finding cover for the AI based on some presets which you can set. When the AI needs 
	/// cover, it will find the cover and go to that location. The cover system can detect static cover or can detect dynamic cover, 
	/// i.e. generate cover automatically.
	/// </summary>
	[RequireComponent(typeof(Awareness))]
	[RequireComponent(typeof(BrainBase))]
	[RequireComponent(typeof(Health))]
	[RequireComponent(typeof(MovementMotor))]
	[AddComponentMenu("PRIRILIO System/Extensions/Cover System/AI Cover Behavior")]
	public class sAI_CoverBehavior : sAI_CoverBase {

		/// <summary>
		/// Transform reference.
		/// </summary>
		Transform trans;

		/// <summary>
		/// Avatar reference.
		/// </summary>
		Animator avatar;
		
		/// <summary>
		/// Reference to available cover locations tagged HidingPlace.
		/// </summary>
		GameObject[] hidingSpots;

		/// <summary>
		/// When the AI should consider going to cover?
		/// </summary>
		public enum CoverBehavior {Always = 0, OnlyWhenTakingDamage = 1, OnStartOnlyOnce = 2};
		[Header("When to find cover?")]
		public CoverBehavior coverBehavior = CoverBehavior.Always;

		/// <summary>
		/// Where the cover should be located? Dynamic means the AI will generate cover automatically. Static means, the AI will only use
		/// cover markers (GameObjects tagged as HidingPlace) to go to cover. 
		/// </summary>
		public enum CoverLocations {DynamicAndStatic = 0, DynamicOnly = 1, StaticOnly = 2};
		[Header("Use which cover locations?")]
		public CoverLocations coverLocation = CoverLocations.DynamicAndStatic;

		/// <summary>
		/// Preferred size of the cover. It sets the height at which the surroundings are scanned for dynamic cover.
		/// </summary>
		public enum SizePreferences {LetAIDecide = 0, Low = 1, Medium = 2, High = 3};
		[Header("Prefer what size of cover spot?")]
		public SizePreferences sizePreference = SizePreferences.LetAIDecide;

		/// <summary>
		/// Required for state data.
		/// </summary>
		BrainBase brainbase;
		
		/// <summary>
		/// Required for state data.
		/// </summary>
		Awareness awareness;

		/// <summary>
		/// Required to get cover only when the AI takes damage. Only valid when coverBehavior is set to OnlyWhenTakingDamage.
		/// </summary>
		Health health;

		/// <summary>
		/// Optional attack module, referenced when available.
		/// </summary>
		AttackBase attackBase;

		/// <summary>
		/// MovementMotor instance to move to cover position.
		/// </summary>
		MovementMotor movement;

		/// <summary>
		/// Optional GameObject that is moved to the chosen cover position.
		/// </summary>
		GameObject emptyGameObject;

		/// <summary>
		/// Cover will be detected if there is cover available within this proximity.
		/// </summary>
		[Header("How far to find cover?")]
		[Range (1f, 100f)]
		public float proximity = 50f;

		/// <summary>
		/// Should the AI use complex algorithm to find cover? Using this option will also scan the diagonal directions for cover.
		/// </summary>
		[Header("Complex Algorithms? (uses more CPU)")]
		public bool useDeepAnalysis = true;

		/// <summary>
		/// Can the AI crouch to find cover?
		/// </summary>
		[Header("Allow AI to Crouch (smaller target)?")]
		public bool useCrouch = true;

		/// <summary>
		/// Whether the arrival at the last cover position has been handled.
		/// </summary>
		bool movementProcessed = true;

		/// <summary>
		/// Raycast height for detecting surroundings.
		/// </summary>
		float raycastHeight = 0.6f;


		/// <summary>
		/// The references are cached before anything is scheduled. prerequisitesMet() fills
		/// awareness, health and movement, so it must run before any evaluation method fires.
		/// </summary>
		void Start () {
			trans = transform;
			avatar = GetComponent<Animator>();
			lookStaticHideSpots();

			// Low casts rays near the feet (0.1), so short obstacles can count as cover. High
			// casts at 2 units, so only tall obstacles are hit. Medium and LetAIDecide both use
			// 0.6.
			if (sizePreference == SizePreferences.High) {
				raycastHeight = 2f;
			}else if (sizePreference == SizePreferences.Low) {
				raycastHeight = 0.1f;
			}else raycastHeight = 0.6f;

			// The first search is delayed by 2 seconds. In OnlyWhenTakingDamage mode no search is
			// started here; it waits for the damage poll below.
			if (coverBehavior != CoverBehavior.OnlyWhenTakingDamage && prerequisitesMet() == "") {
				if (coverLocation == CoverLocations.DynamicAndStatic) Invoke("evaluateBothCovers", 2f);
				if (coverLocation == CoverLocations.DynamicOnly) Invoke("evaluateDynamicCover", 2f);
				if (coverLocation == CoverLocations.StaticOnly) Invoke("evaluateStaticCover", 2f);
			}

			// Polls for damage every 1.2 seconds instead of checking every frame.
			if (coverBehavior == CoverBehavior.OnlyWhenTakingDamage && prerequisitesMet() == "") {
				InvokeRepeating("evaluatePendingCover", 1.2f, 1.2f);
			}
		}

		/// <summary>
		/// Each damage tick cancels any pending search and schedules a new one half a second later,
		/// before the next poll, while Health still holds the damage flag (2 seconds after a hit).
		/// </summary>
		void evaluatePendingCover () {
			if (health.isTakingDamage) {
				CancelInvoke("evaluateBothCovers");
				CancelInvoke("evaluateDynamicCover");
				CancelInvoke("evaluateStaticCover");
				
				if (coverLocation == CoverLocations.DynamicAndStatic) Invoke("evaluateBothCovers", 0.5f);
				if (coverLocation == CoverLocations.DynamicOnly) Invoke("evaluateDynamicCover", 0.5f);
				if (coverLocation == CoverLocations.StaticOnly) Invoke("evaluateStaticCover", 0.5f);
			}
		}

		void Update () {
			// A distance of 0 or less is treated as "no path yet" and never counts as arrival.
			float remainingDistance = movement.getRemainingDistance();
			if (!movementProcessed) {
				// Arrival is accepted within 2 units. movementProcessed is set first so the stance
				// cycle below is started only once per move.
				if (remainingDistance <= 2f && remainingDistance > 0) {
					movementProcessed = true;
					if (remainingDistance <= 1.3f && awareness.currentTarget == null) {
						trans.LookAt(trans.position - trans.forward);
					}
					// The repeat interval is drawn once per arrival, between 2 and 5 seconds. It
					// stays fixed until goToCover cancels it.
					InvokeRepeating("assessStance", 0.1f, Random.Range(2f, 5f));
				}
			}
		}

		void assessStance () {
			// The integer Random.Range excludes its upper bound, so rnd is 1..99. Values 1..50
			// mean crouch, giving a 50/99 chance.
			int rnd = Random.Range(1,100);
			if (rnd <= 50) {
				movement.goCrouch();
			}else movement.stopCrouch();
		}

		/// <summary>
		/// Vector3.zero is the "nothing found" result of both finders. Its distance is forced to
		/// 10000 so it never wins.
		/// </summary>
		void evaluateBothCovers () {
			float stat_dist = 10000f;
			float dyn_dist = 10000f;
			Vector3 static_cover_pos = Vector3.zero;
			Vector3 dynamic_cover_pos = Vector3.zero;

			static_cover_pos = getStaticCover();
			stat_dist = Vector3.Distance(trans.position, static_cover_pos);
			if (static_cover_pos==Vector3.zero) stat_dist = 10000f;

			dynamic_cover_pos = findDynamicCover();
			dyn_dist = Vector3.Distance(trans.position, dynamic_cover_pos);
			if (dynamic_cover_pos==Vector3.zero) dyn_dist = 10000f;

			// Ties go to the static marker. If neither is found, the search retries every 1.2
			// seconds, except in OnStartOnlyOnce mode.
			if (stat_dist < 10000f && stat_dist <= dyn_dist) {
				goToCover(static_cover_pos);
			}else if (dyn_dist < stat_dist) {
				goToCover(dynamic_cover_pos);
			}else if (coverBehavior != CoverBehavior.OnStartOnlyOnce) Invoke("evaluateBothCovers", 1.2f);
		}

		/// <summary>
		/// Retries every 1.2 seconds until a marker is found, except in OnStartOnlyOnce mode.
		/// </summary>
		void evaluateStaticCover () {
			Vector3 static_cover_pos = getStaticCover();
			if (static_cover_pos != Vector3.zero) goToCover(static_cover_pos);
			else if (coverBehavior != CoverBehavior.OnStartOnlyOnce) Invoke("evaluateStaticCover", 1.2f);
		}

		/// <summary>
		/// Retries every 1.2 seconds until a ray hit is found, except in OnStartOnlyOnce mode.
		/// </summary>
		void evaluateDynamicCover () {
			Vector3 dynamic_cover_pos = findDynamicCover();
			if (dynamic_cover_pos != Vector3.zero) goToCover(dynamic_cover_pos);
			else if (coverBehavior != CoverBehavior.OnStartOnlyOnce) Invoke("evaluateDynamicCover", 1.2f);
		}

		/// <summary>
		/// Markers are collected once, at Start. Objects tagged HidingPlace later are not seen.
		/// </summary>
		void lookStaticHideSpots () {
			hidingSpots = GameObject.FindGameObjectsWithTag("HidingPlace");
		}


		/// <summary>
		/// Make the AI move to the input position. Once there, the AI randomly switches between crouching and standing. 
		/// </summary>
		void goToCover (Vector3 coverPos) {

			// An optional object is moved onto the target position.
			if (emptyGameObject != null) emptyGameObject.transform.position = coverPos;
			// The move only happens while alive. In damage mode it also requires damage to be
			// ongoing at this moment.
			if (health == null || health != null && health.alive) {
				if (coverBehavior == CoverBehavior.OnStartOnlyOnce ||
				    coverBehavior == CoverBehavior.Always ||
				    (coverBehavior == CoverBehavior.OnlyWhenTakingDamage && health.isTakingDamage)) {
					// Clearing movementProcessed lets Update detect arrival at the new spot.
					// Cancelling the stance cycle stops a crouch loop left over from the previous
					// spot.
					movementProcessed = false;
					CancelInvoke("assessStance");
					movement.moveTo(coverPos);
					// The integer range gives a re-check after 1..4 seconds. In OnStartOnlyOnce
					// mode a single stance is chosen immediately instead.
					if (coverBehavior != CoverBehavior.OnStartOnlyOnce) Invoke("reEvaluateCoverPosition", Random.Range(1,5));
					else assessStance();
				}
			}
		}

		/// <summary>
		/// Performs the cover re-evaluation. Required after a cover is found.
		/// </summary>
		void reEvaluateCoverPosition () {
			// The AI stands up before re-checking, so a fresh stance cycle starts after the next
			// move.
			movement.stopCrouch();
			// The next search is scheduled 1..9 seconds later (integer range, upper bound
			// excluded).
			if (coverLocation == CoverLocations.DynamicAndStatic && coverBehavior != CoverBehavior.OnStartOnlyOnce) Invoke("evaluateBothCovers", Random.Range(1,10));
			if (coverLocation == CoverLocations.DynamicOnly && coverBehavior != CoverBehavior.OnStartOnlyOnce) Invoke("evaluateDynamicCover", Random.Range(1,10));
			if (coverLocation == CoverLocations.StaticOnly && coverBehavior != CoverBehavior.OnStartOnlyOnce) Invoke("evaluateStaticCover", Random.Range(1,10));
		}

		/// <summary>
		/// Finds a location behind static cover.
		/// </summary>
		Vector3 getStaticCover () {
			float dist = 0f;
			float nearest = 10000f;
			GameObject nearest_hideout = null;

			if (coverBehavior == CoverBehavior.OnStartOnlyOnce || coverBehavior == CoverBehavior.Always || (coverBehavior == CoverBehavior.OnlyWhenTakingDamage && health.isTakingDamage)) {
				if (hidingSpots.Length > 0) {
					foreach (GameObject hidingSpot in hidingSpots) {
						dist = Vector3.Distance(trans.position, hidingSpot.transform.position);
						// Only markers within proximity count. The strict < keeps the first of
						// several markers at equal distance.
						if (dist <= proximity && dist < nearest) {
							nearest = dist;
							nearest_hideout = hidingSpot;
						}
					}
				}
			}
			if (nearest_hideout != null) return nearest_hideout.transform.position;
			return Vector3.zero;
		}

		/// <summary>
		/// Finds a location behind dynamic cover. This is not a static cover marker.
		/// </summary>
		Vector3 findDynamicCover () {
			// dist starts at 10000 so any hit within proximity (at most 100) beats it.
			float dist = 10000f;
			Vector3 cover_position = Vector3.zero;

			RaycastHit hit;
			// The ray origin is raised by raycastHeight, which is set from sizePreference in
			// Start.
			Vector3 current_position = new Vector3(trans.position.x, trans.position.y+raycastHeight, trans.position.z);
			Vector3 current_forward = trans.TransformDirection(Vector3.forward);
			Vector3 current_right = trans.TransformDirection(Vector3.right);
			Vector3 current_left = trans.TransformDirection(-Vector3.right);
			Vector3 current_backward = trans.TransformDirection(-Vector3.forward);
			
			Vector3 q1, q2, q3, q4;
			q1 = (trans.forward+trans.right).normalized;
			q2 = (trans.forward-trans.right).normalized;
			q3 = (-trans.forward+trans.right).normalized;
			q4 = (-trans.forward-trans.right).normalized;

			// Hits on objects carrying a BrainBase (other AIs, or this one) are skipped, so only
			// scenery is used as cover. The nearest hit across all rays wins. The returned point
			// is on the obstacle's surface, not behind it.
			if (Physics.Raycast(current_position,current_forward,out hit,proximity)) {
				if (((hit.transform.gameObject).GetComponent<BrainBase>() == null)) {
					cover_position = hit.point;
					dist = hit.distance;
				}
			}
			if (Physics.Raycast(current_position,current_right,out hit,proximity)) {
				if (((hit.transform.gameObject).GetComponent<BrainBase>() == null) && hit.distance < dist) {
					dist = hit.distance;
					cover_position = hit.point;
				}
			}
			if (Physics.Raycast(current_position,current_left,out hit,proximity)) {
				if (((hit.transform.gameObject).GetComponent<BrainBase>() == null) && hit.distance < dist) {
					dist = hit.distance;
					cover_position = hit.point;
				}
			}
			if (Physics.Raycast(current_position,current_backward,out hit,proximity)) {
				if (((hit.transform.gameObject).GetComponent<BrainBase>() == null) && hit.distance < dist) {
					dist = hit.distance;
					cover_position = hit.point;
				}
			}
			// Deep analysis adds the four diagonals, for eight rays in total.
			if (useDeepAnalysis) {
				if (Physics.Raycast(current_position,q1,out hit,proximity)) {
					if (((hit.transform.gameObject).GetComponent<BrainBase>() == null) && hit.distance < dist) {
						dist = hit.distance;
						cover_position = hit.point;
					}
				}
				if (Physics.Raycast(current_position,q2,out hit,proximity)) {
					if (((hit.transform.gameObject).GetComponent<BrainBase>() == null) && hit.distance < dist) {
						dist = hit.distance;
						cover_position = hit.point;
					}
				}
				if (Physics.Raycast(current_position,q4,out hit,proximity)) {
					if (((hit.transform.gameObject).GetComponent<BrainBase>() == null) && hit.distance < dist) {
						dist = hit.distance;
						cover_position = hit.point;
					}
				}
				if (Physics.Raycast(current_position,q3,out hit,proximity)) {
					if (((hit.transform.gameObject).GetComponent<BrainBase>() == null) && hit.distance < dist) {
						dist = hit.distance;
						cover_position = hit.point;
					}
				}
			}
			return cover_position;
		}

		/// <summary>
		/// Check if all the modules / state requirements are met. This functions also populate the state reference variables.
		/// </summary>
		string prerequisitesMet () {
			// An empty string means every required module is present. Callers compare against ""
			// to decide whether to start.
			string requirements = "";
			if (GetComponent<Awareness>() == null) {
				requirements += "Awareness / ";
			}else awareness = GetComponent<Awareness>();

			if (GetComponent<Health>() == null) {
				requirements += "health / ";
			}else health = GetComponent<Health>();

			if (GetComponent<BrainBase>() == null) {
				requirements += "brainbase / ";
			}else brainbase = GetComponent<BrainBase>();

			// AttackBase is optional and never added to the missing list.
			if (GetComponent<AttackBase>() != null) {
				attackBase = GetComponent<AttackBase>();
			}

			if (GetComponent<MovementMotor>() == null) {
				requirements += "MovementMotor / ";
			}else movement = GetComponent<MovementMotor>();

			if (requirements != "") {
				requirements = "[" + gameObject.name + "] The following modules are missing on this AI: " + requirements;
				requirements += " /// AI will not operate.";
			}else requirements = "";
			return requirements;
		}
	}
}
