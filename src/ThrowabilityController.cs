/*
 * Lets one character body pick up another, carry it in front of its aim and throw it as a damaging
 * projectile. Grab, drop and throw requests all pass through SyncControllers: a client forwards
 * the request to the server, and the server sends an ArmInteraction to every user whose body has
 * this component. The receiving handler then links or unlinks the holder (h_* fields) and the
 * passenger (p_* fields) and builds the passenger's isThrownInfo. Update keeps a held passenger in
 * front of the holder each frame. FixedUpdate runs the throw state machine: the holder's hasThrown
 * sends the throw, the passenger's isThrownInfo sets hasBeenThrown, HasBeenThrownManager starts
 * the flight and IsThrownManager moves it and applies hits until the throw ends.
 */
using Arms.Math;
using Arms.Misc;
using Arms.ThrowInfoHelper;
using MiniRpcLib;
using MiniRpcLib.Action;
using R2API;
using RoR2;
using RoR2.Networking;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace Arms
{
    public class ThrowabilityController : NetworkBehaviour, IInteractable, IDisplayNameProvider
    {
        //Carrier Controller

        public float heldForwardDelta = 2f;
        /// <summary>
        /// Together with heldForwardDelta this sets where a passenger is held: the holder's aim
        /// direction times 2 plus 1 unit up. For example, aiming level along +z puts the passenger
        /// at the holder's origin + (0, 1, 2).
        /// </summary>
        public float heldUpDelta = 1f;
        /// <summary>
        /// Seconds of Time.time a passenger must have been held before canBeDropped is set, so the
        /// same interaction cannot drop it right after a grab.
        /// </summary>
        private float minHoldTime = 0.5f;
        /// <summary>
        /// Seconds of fixed time that the holder's own colliders stay triggers after it throws,
        /// before FixedUpdate restores them.
        /// </summary>
        private float minThrowTime = 0.5f;
        /// <summary>
        /// Set on the holder when a throw has made its colliders triggers, and cleared once
        /// FixedUpdate has restored them.
        /// </summary>
        private bool collidersTrigger = false;

        /// <summary>
        /// Health components reported by this step's overlap attack, deduplicated after each Fire.
        /// </summary>
        private List<HealthComponent> victimsStruck = new List<HealthComponent>();
        /// <summary>
        /// Every health component already hit during the current flight, so each victim is counted
        /// and damaged once per throw. EndThrow clears it.
        /// </summary>
        private List<HealthComponent> pastVictims = new List<HealthComponent>();

        /// <summary>
        /// Raw item stacks that change how a throw behaves rather than how strong it is.
        /// CalculateThrowInfo reads them, and Update reads the targeter count.
        /// </summary>
        public struct CatModifierCounts
        {
            public int targeterCount;
            public int onKillCount;
            public int fireworkCount;
            public int squidCount;
            public int metronomeCount;
        }

        /// <summary>
        /// Throwing power derived from item counts in GetCatPowerInfo. The holder's massLimit is
        /// compared with a passenger's mass in CanGrab.
        /// </summary>
        public struct CatPowerInfo
        {
            public bool canGrab;
            public float massLimit;
            public float baseImpulse;
            public float baseTime;
            public CatModifierCounts catCounts;
        }

        /// <summary>
        /// isHolding belongs to the holder side and pairs with the p_* fields. isHeld belongs to
        /// the passenger side and pairs with the h_* fields.
        /// </summary>
        public bool isHolding;
        public bool isHeld;
        /// <summary>
        /// One-shot flag set by H_Set when a new holder is stored. The next FixedUpdate clears it
        /// and records pickupStartTime.
        /// </summary>
        public bool isPickedUp;
        public bool isBeingThrown;
        /// <summary>
        /// Holder-side request flag. While isHolding, FixedUpdate consumes it, clears it and sends
        /// a type 2 (throw) interaction.
        /// </summary>
        public bool hasThrown;
        /// <summary>
        /// Passenger-side flag set by FixedUpdate once isThrownInfo is a non-drop throw.
        /// HasBeenThrownManager consumes it to start the flight.
        /// </summary>
        public bool hasBeenThrown;
        /// <summary>
        /// Becomes true after minHoldTime of being held. It gates dropping in GetInteractability,
        /// CanDrop and OnInteractionBegin, and H_Reset clears it.
        /// </summary>
        private bool canBeDropped;

        public ThrowInfo throwInfo;
        /// <summary>
        /// The throw applied to this body as a passenger. It is replaced by an empty ThrowInfo on
        /// drop and at EndThrow.
        /// </summary>
        public ThrowInfo isThrownInfo;
        public CatPowerInfo catPowerInfo;

        //Throw Self Cat Info
        public List<Collider> switchableColliders;
        /// <summary>
        /// This body's own data, cached in Start and copied into the partner's p_* or h_* fields
        /// when a grab links the two.
        /// </summary>
        public CharacterBody characterBody;
        public Transform origin;
        public TeamIndex teamIndex;
        public float mass;
        public NetworkInstanceId identity;

        //Carrier Cat Info
        public ThrowabilityController p_controller;
        /// <summary>
        /// Copies of the passenger's data made by P_Set and cleared by P_Reset. They are only
        /// meaningful while isHolding.
        /// </summary>
        public CharacterBody p_characterBody;
        public Transform p_origin;
        public TeamIndex p_teamIndex;
        public float p_mass;
        public NetworkInstanceId p_identity;

        //Holder Cat Info
        public ThrowabilityController h_controller;
        /// <summary>
        /// Copies of the holder's data made by H_Set and cleared by H_Reset. h_teamIndex is the
        /// team used by the in-flight overlap attack.
        /// </summary>
        public CharacterBody h_characterBody;
        public Transform h_origin;
        public TeamIndex h_teamIndex;
        public float h_mass;
        public NetworkInstanceId h_identity;

        /// <summary>
        /// Offset from the holder's origin to the held position, recomputed every Update from the
        /// current aim.
        /// </summary>
        public Vector3 heldPositionDelta;

        private float previousAirControl;
        /// <summary>
        /// Fixed time at which the flight started. IsThrownManager measures the elapsed flight time
        /// from it.
        /// </summary>
        private float throwStartTime;
        /// <summary>
        /// Time.time at which the current hold began, used against minHoldTime.
        /// </summary>
        private float pickupStartTime;
        /// <summary>
        /// Fixed time at which this holder threw, used against minThrowTime to restore its
        /// colliders.
        /// </summary>
        private float threwStartTime;

        /// <summary>
        /// Both flags are copied from the plugin configuration by Config. They only matter when
        /// this body is on the Player team.
        /// </summary>
        private bool teamCanBeGrabbed;
        private bool teamCanBeHarmed;

        //Is Thrown Cat Info
        private bool canAttack;
        /// <summary>
        /// Number of distinct victims still allowed before the flight ends. IsImpact decrements it
        /// by the count of new victims, so it can go below zero.
        /// </summary>
        private int allowedAttacks;
        /// <summary>
        /// Motor velocity is zeroed or overridden during flight, so the real travel velocity is
        /// estimated from how far the origin moved since the previous fixed step.
        /// </summary>
        private Vector3 previousPosition;
        private Vector3 internalVelocity;

        /// <summary>
        /// Built lazily on the first attack check of a flight and reused afterwards.
        /// </summary>
        private HitBoxGroup bodyHitboxgroup;
        /// <summary>
        /// The body picked by GetTarget while holding. It is sent with the throw as the tracker's
        /// target.
        /// </summary>
        private GameObject trackingTarget;
        private Transform trackingIndicatorTransform;

        private float initialDistance;
        /// <summary>
        /// Search range added to the camera's aim distance. Targets beyond 1.5 times this value
        /// (150 units by default) are dropped.
        /// </summary>
        public float maxTrackingDistance = 100f;
        /// <summary>
        /// Maximum angle in degrees between the aim ray and a candidate accepted by the
        /// BullseyeSearch.
        /// </summary>
        public float maxTrackingAngle = 20f;
        #region  Start Update FixedUpdate GrabbableConfig

        /// <summary>
        /// Only runs inside a run. It caches this body's components, resets every state flag,
        /// builds empty throw infos and computes the initial power. It also collects the colliders
        /// a grab may switch to triggers and finally reads the config.
        /// </summary>
        private void Start()
        {


            if (Run.instance)
            {
                //Throw Self Cat Setup
                characterBody = GetComponent<CharacterBody>();
                teamIndex = GetComponent<TeamComponent>().teamIndex;
                try
                {
                    // If reading the Rigidbody mass throws, for example because the body has no
                    // Rigidbody, mass falls back to 1.
                    mass = GetComponent<Rigidbody>().mass;
                }
                catch
                {
                    mass = 1f;
                }
                identity = GetComponent<NetworkIdentity>().netId;
                // origin prefers the model's "Chest" child and otherwise uses the model transform.
                // Without a ModelLocator it stays unset, and Update then treats the body as unable
                // to hold or be held.
                if (GetComponent<ModelLocator>() && GetComponent<ModelLocator>().modelTransform)
                {
                    ChildLocator childLocator = GetComponent<ModelLocator>().modelTransform.GetComponent<ChildLocator>();
                    if (childLocator)
                    {
                        origin = childLocator.FindChild("Chest");
                        if (!origin)
                        {
                            origin = GetComponent<ModelLocator>().modelTransform;
                        }
                    }
                    else
                    {
                        origin = GetComponent<ModelLocator>().modelTransform;
                    }
                }
                isHolding = false;
                isHeld = false;
                isPickedUp = false;
                isBeingThrown = false;
                hasThrown = false;
                hasBeenThrown = false;
                canBeDropped = false;

                throwInfo = new ThrowInfo();
                isThrownInfo = new ThrowInfo();

                catPowerInfo = GetCatPowerInfo(this);

                // If partner references already exist at start, a drop (type 1) is broadcast with
                // this body as both holder and passenger, so that every copy unlinks.
                if ((h_controller != null) || (p_controller != null))
                {
                    Debug.Log("Dropped D");
                    isHolding = false;
                    isHeld = false;
                    SyncControllers(characterBody.gameObject, characterBody.gameObject, 1, null);
                }

                // Only capsules that are currently solid are collected, so the trigger toggling
                // later only flips colliders that start out solid and never turns a trigger into a
                // solid collider. Duplicates are skipped.
                CapsuleCollider[] colliders = characterBody.GetComponentsInChildren<CapsuleCollider>();
                foreach (CapsuleCollider collider in colliders)
                {
                    if (!collider.isTrigger)
                    {
                        if (!switchableColliders.Contains(collider))
                        {
                            switchableColliders.Add(collider);
                        }
                    }
                }

                Config();
            }
        }

        /// <summary>
        /// Runs every frame to keep carried bodies in place. A passenger snaps itself to its
        /// holder, and a holder snaps its passenger. Either side broadcasts a drop when the partner
        /// dies or loses its origin, or when this body does.
        /// </summary>
        private void Update()
        {
            if (Run.instance)
            {
                if (characterBody.healthComponent.alive && origin)
                {
                    if (isHeld)
                    {
                        if ((h_controller != null) && h_characterBody.healthComponent.alive && h_origin)
                        {
                            // The holder's aim is read here, so a passenger follows where its
                            // holder looks. Its velocity is zeroed each frame so that gravity does
                            // not pull it out of place.
                            Vector3 aim = h_controller.characterBody.inputBank.aimDirection;
                            heldPositionDelta = aim * heldForwardDelta + Vector3.up * heldUpDelta;

                            Vector3 newPosition = h_origin.position + heldPositionDelta;
                            SetPosition(newPosition, false);
                            SetVelocity(Vector3.zero);
                        }
                        else
                        {
                            isHeld = false;
                            // Uses the holder's body as the drop's holder if that object still
                            // exists, and otherwise uses this body itself.
                            SyncControllers((h_controller ? h_controller : this).characterBody.gameObject, characterBody.gameObject, 1, null);
                        }
                    }
                    if (isHolding)
                    {
                        if ((p_controller != null) && p_characterBody.healthComponent.alive && p_origin)
                        {
                            Vector3 aim = characterBody.inputBank.aimDirection;
                            heldPositionDelta = aim * heldForwardDelta + Vector3.up * heldUpDelta;

                            Vector3 newPosition = origin.position + heldPositionDelta;
                            p_controller.SetPosition(newPosition, false);
                            p_controller.SetVelocity(Vector3.zero);
                            // The target search runs only for holders with at least one targeter
                            // item. It refreshes the target and the indicator every frame.
                            if (catPowerInfo.catCounts.targeterCount > 0)
                            {
                                GetTarget();
                            }
                        }
                        else
                        {
                            isHolding = false;
                            // If the passenger object no longer exists, this body is named as both
                            // parties of the drop.
                            SyncControllers(characterBody.gameObject, (p_controller ? p_controller : this).characterBody.gameObject, 1, null);
                        }
                    }
                }
                else
                {
                    // A dead body or one without an origin releases any link in either role.
                    if (isHolding || isHeld)
                    {
                        isHolding = false;
                        isHeld = false;
                        SyncControllers(characterBody.gameObject, characterBody.gameObject, 1, null);
                    }
                }
            }
        }

        /// <summary>
        /// Picks the aim target for a tracker throw and moves the indicator onto it. The ray starts
        /// 3 units ahead along the aim and is adjusted by the camera rig, which returns an extra
        /// distance added to maxTrackingDistance. Results are sorted by distance and angle, this
        /// body and its passenger are excluded, and the first hit's body becomes trackingTarget.
        /// </summary>
        private GameObject GetTarget()
        {

            Vector3 normalAimAngle;

            float maxDistance = 0f;

            Vector3 aim = characterBody.inputBank.aimDirection;
            Vector3 pos = characterBody.transform.position + aim * 3f;

            Ray aimRay = new Ray(pos, aim.normalized);

            Ray modifiedAimRay = CameraRigController.ModifyAimRayIfApplicable(aimRay, characterBody.gameObject, out maxDistance);

            normalAimAngle = modifiedAimRay.direction;

            BullseyeSearch search = new BullseyeSearch();
            search.searchOrigin = modifiedAimRay.origin;
            search.searchDirection = modifiedAimRay.direction;
            search.maxDistanceFilter = maxTrackingDistance + maxDistance;
            search.maxAngleFilter = maxTrackingAngle;
            search.teamMaskFilter = TeamMask.all;
            // On the Player team with team harm disabled, the thrower's own team is removed from
            // the candidates.
            if (!teamCanBeHarmed && teamIndex == TeamIndex.Player)
            {
                search.teamMaskFilter.RemoveTeam(TeamComponent.GetObjectTeam(characterBody.gameObject));
            }
            search.sortMode = BullseyeSearch.SortMode.DistanceAndAngle;
            search.RefreshCandidates();
            search.FilterOutGameObject(characterBody.gameObject);

            // The indicator faces along the aim, turned 90 degrees about world up.
            Quaternion rotation = Quaternion.AngleAxis(90, Vector3.up) * Quaternion.LookRotation(normalAimAngle, Vector3.up);

            try
            {
                // The try block covers p_characterBody being unset, so the search still runs
                // without the passenger filter.
                search.FilterOutGameObject(p_characterBody.gameObject);
            }
            catch
            {
                Debug.Log("Filter failed");
            }

            try
            {
                // With no results, FirstOrDefault returns null and the member access throws into
                // the empty catch. In that case trackingTarget keeps its previous value until the
                // checks below clear it.
                List<HurtBox> hurtBoxes = search.GetResults().ToList<HurtBox>();
                trackingTarget = hurtBoxes.FirstOrDefault().healthComponent.gameObject;
            }
            catch
            { }

            if (trackingTarget)
            {
                // Example: with the default range of 100, a target 151 units from this origin is
                // dropped, and so is a target whose body has died.
                if ((trackingTarget.transform.position - origin.position).magnitude > 1.5f * maxTrackingDistance || (!trackingTarget.GetComponent<CharacterBody>().healthComponent.alive))
                {
                    trackingTarget = null;
                }

            }


            // The indicator is created once from the prefab at 2x scale and then follows the
            // target. It is destroyed as soon as there is no target.
            if (trackingTarget != null)
            {
                if (!trackingIndicatorTransform)
                {
                    trackingIndicatorTransform = Instantiate(Resources.Load<GameObject>("@ArmsPluginResources:Assets/ArmsAssets/targetParticle.prefab"), trackingTarget.transform.position, rotation).transform;
                    trackingIndicatorTransform.localScale = Vector3.one * 2f;
                }
                trackingIndicatorTransform.position = trackingTarget.transform.position;
                trackingIndicatorTransform.rotation = rotation;
            }
            else
            {
                if (trackingIndicatorTransform)
                {
                    Destroy(trackingIndicatorTransform.gameObject);
                    trackingIndicatorTransform = null;
                }
            }
            return trackingTarget;
        }

        /// <summary>
        /// Clears the target only when an indicator exists. FixedUpdate calls it every step in
        /// which this body is not holding.
        /// </summary>
        public void DestroyTargetIndicator()
        {
            if (trackingIndicatorTransform)
            {
                trackingTarget = null;
                Destroy(trackingIndicatorTransform.gameObject);
                trackingIndicatorTransform = null;
            }
        }

        /// <summary>
        /// Recomputes catPowerInfo every fixed step, so item changes take effect immediately. Then
        /// it advances the pickup, throw and flight states in order.
        /// </summary>
        private void FixedUpdate()
        {
            if (Run.instance)
            {
                catPowerInfo = GetCatPowerInfo(this);
                // A drop-type throw info does nothing here. Any other throw info that is not yet
                // in flight queues HasBeenThrownManager for this same step.
                if (isThrownInfo.isThrow && !isBeingThrown && !hasBeenThrown)
                {
                    if (isThrownInfo.isDrop)
                    {
                    }
                    else
                    {
                        hasBeenThrown = true;
                    }
                }
                if (isHeld)
                {
                    // A passenger is released as soon as its holder is gone or no longer qualifies
                    // to grab, for example after losing its items.
                    if (h_controller == null || !GetCatPowerInfo(h_controller).canGrab)
                    {
                        isHeld = false;
                        isPickedUp = false;
                        SyncControllers((h_controller ? h_characterBody : characterBody).gameObject, characterBody.gameObject, 1, null);
                    }
                    // The first fixed step after a pickup stamps the start time. For example,
                    // after 0.5 s canBeDropped turns true and stays true until H_Reset.
                    if (isPickedUp)
                    {
                        isPickedUp = false;
                        pickupStartTime = Time.time;
                    }
                    if (Time.time - pickupStartTime > minHoldTime)
                    {
                        canBeDropped = true;
                    }
                }

                if (isHolding)
                {
                    if (p_controller == null || !catPowerInfo.canGrab)
                    {
                        isHolding = false;
                        SyncControllers(characterBody.gameObject, (p_controller ? p_characterBody : characterBody).gameObject, 1, null);
                    }
                    else if (hasThrown)
                    {
                        hasThrown = false;
                        threwStartTime = Time.fixedTime;
                        SetCollidersTrigger(this);
                        collidersTrigger = true;
                        SyncControllers(characterBody.gameObject, p_controller.characterBody.gameObject, 2, trackingTarget);
                    }
                }

                if (!isHolding)
                {
                    DestroyTargetIndicator();
                }

                // HasBeenThrownManager runs before IsThrownManager, so a flight starts and takes
                // its first movement step in the same FixedUpdate.
                if (hasBeenThrown)
                {
                    HasBeenThrownManager();
                }
                if (isBeingThrown)
                {
                    if (characterBody.healthComponent.alive)
                    {
                        IsThrownManager();
                    }
                    else
                    {
                        // A passenger that dies mid-flight ends the throw without firing impact
                        // events.
                        EndThrow(false);
                    }
                }
                // Restores the holder's colliders once more than minThrowTime has passed since the
                // throw. For example, with threwStartTime 10.0 they revert on the first step after
                // 10.5.
                if (Time.fixedTime - threwStartTime > minThrowTime && collidersTrigger)
                {
                    collidersTrigger = false;
                    UnsetCollidersTrigger(this);
                }
            }
        }

        /// <summary>
        /// Runs one flight step. After isThrownInfo.duration it fires the impact events and ends
        /// the throw. Otherwise it detects hits, damages new victims and ticks timed events. Then
        /// it ends on a world hit, moves on while attacks remain, or ends when they are used up.
        /// </summary>
        private void IsThrownManager()
        {
            float deltaTime = Time.fixedTime - throwStartTime;

            if (deltaTime > isThrownInfo.duration)
            {
                ImpactManager();
                EndThrow(false);
            }
            else
            {

                List<HealthComponent> newVictims = new List<HealthComponent>();

                ImpactType impactType = IsImpact(newVictims);
                // Damage to the new victims is applied before the end-of-flight decision, so the
                // hit that uses up the last allowed attack still lands.
                ApplyAttack(newVictims);

                foreach (TimedEvent timedEvent in isThrownInfo.GetTimedEvents())
                {
                    // Each timed event advances by one fixed step and then attempts to spawn at
                    // this body.
                    timedEvent.Propogate(Time.fixedDeltaTime);
                    timedEvent.AttemptSpawn(characterBody.gameObject);
                }
                if (impactType == ImpactType.World)
                {
                    EndThrow(false);
                }
                else if (allowedAttacks > 0)
                {
                    ApplyTranslation(deltaTime);
                }
                else
                {
                    EndThrow(false);
                }
            }
        }

        /// <summary>
        /// Starts a flight: zeroes motion, switches the flags to in-flight, sets the attack budget
        /// and seeds the velocity estimate. The first estimate is the throw's value at time 0
        /// divided by mass.
        /// </summary>
        private void HasBeenThrownManager()
        {
            SetVelocity(Vector3.zero);
            hasBeenThrown = false;
            isBeingThrown = true;
            canAttack = true;
            allowedAttacks = GetAllowedAttacks();

            previousPosition = origin.position;
            throwStartTime = Time.fixedTime;
            internalVelocity = isThrownInfo.Evaluate(0, 0) / mass;
            if (isThrownInfo.target)
            {
                // Records the starting distance to a tracker target.
                initialDistance = (isThrownInfo.target.transform.position - origin.position).magnitude;
            }
        }

        /// <summary>
        /// Standard throws may hit ceil(mass / 100) victims, for example 1 for mass 1, 2 for mass
        /// 150 and 3 for mass 300. Every other throw type hits exactly one.
        /// </summary>
        private int GetAllowedAttacks()
        {
            if (isThrownInfo.GetThrowType() == ThrowInfoHelper.ThrowType.standard)
            {
                return Mathf.CeilToInt(mass / 100f);
            }
            else if (isThrownInfo.GetThrowType() == ThrowInfoHelper.ThrowType.noGrav)
            {
                return 1;
            }
            else if (isThrownInfo.GetThrowType() == ThrowInfoHelper.ThrowType.tracker)
            {
                return 1;
            }
            else
                return 1;
        }

        /// <summary>
        /// Moves the body for one flight step. Position throws set the absolute position from the
        /// throw curve. Velocity throws add (value / mass) times the fixed step to the motor's root
        /// motion, then re-measure internalVelocity from the actual displacement.
        /// </summary>
        private void ApplyTranslation(float timePassed)
        {
            if (isThrownInfo.translationType == ThrowInfoHelper.ThrowTranslation.Position)
            {
                SetPosition(isThrownInfo.Evaluate(timePassed, Time.fixedDeltaTime), false);
                SetVelocity(Vector3.zero);
            }

            if (isThrownInfo.translationType == ThrowInfoHelper.ThrowTranslation.Velocity)
            {
                if (isThrownInfo.GetThrowType() == ThrowType.standard)
                {
                    // Standard throws leave the motor's own velocity alone, so gravity still acts
                    // on top of the added displacement. Example: a value of 2000 with mass 100 and
                    // a 0.02 s step adds 0.4 units.
                    SetPosition(isThrownInfo.Evaluate(timePassed, Time.fixedDeltaTime) * Time.fixedDeltaTime / mass, true);
                    internalVelocity = (origin.position - previousPosition) / Time.fixedDeltaTime;
                    previousPosition = origin.position;
                }

                if (isThrownInfo.GetThrowType() == ThrowType.noGrav)
                {
                    // The velocity is zeroed here, so only the curve moves the body and gravity
                    // has no effect.
                    SetPosition(isThrownInfo.Evaluate(timePassed, Time.fixedDeltaTime) * Time.fixedDeltaTime / mass, true);
                    SetVelocity(Vector3.zero);
                    internalVelocity = (origin.position - previousPosition) / Time.fixedDeltaTime;
                    previousPosition = origin.position;
                }

                // Tracker throws keep the speed from the curve but steer. The new direction is the
                // normalized sum of the current travel direction and the direction to the target.
                // For example, moving along +x with the target along +z gives (0.707, 0, 0.707).
                if (isThrownInfo.GetThrowType() == ThrowType.tracker)
                {
                    GameObject target = isThrownInfo.target;
                    if (target)
                    {
                        // Get the Magnitude of the Velocity
                        float throwSpeed = (isThrownInfo.Evaluate(timePassed, Time.fixedDeltaTime) / mass).magnitude;

                        // Get the Magnitude of the Distance to the Target
                        float distance = (target.transform.position - origin.position).magnitude;

                        Vector3 targetAim = target.transform.position - origin.position;

                        // Get the new Velocity vector of the thrown throwable by combining
                        // the normalized directional vectors and Normalizing the new vector
                        Vector3 finalVelocity = (internalVelocity.normalized + targetAim.normalized).normalized;

                        SetPosition(finalVelocity * throwSpeed * Time.fixedDeltaTime, true);
                        SetVelocity(Vector3.zero);
                        internalVelocity = (origin.position - previousPosition) / Time.fixedDeltaTime;
                        previousPosition = origin.position;
                    }
                    else
                    {
                        // Without a target the throw moves like a no-gravity throw, but
                        // internalVelocity and previousPosition are not updated here.
                        SetPosition(isThrownInfo.Evaluate(timePassed, Time.fixedDeltaTime) * Time.fixedDeltaTime / mass, true);
                        SetVelocity(Vector3.zero);
                    }
                }

            }
        }

        /// <summary>
        /// Spawns every impact event of the current throw at this body. It runs at timeout, on each
        /// world collision and once per victim hit.
        /// </summary>
        private void ImpactManager()
        {
            foreach (BaseEvent impactEvent in isThrownInfo.GetImpactEvents())
            {
                impactEvent.Spawn(characterBody.gameObject);
            }
        }

        /// <summary>
        /// Checks world contact first; a world contact takes the collision damage and bounce path
        /// and skips the victim check. Otherwise, while attacking is allowed, it fires a
        /// zero-damage overlap attack and moves unseen victims into newVictims and pastVictims.
        /// Enemy is returned only when at least one new victim was found.
        /// </summary>
        private ImpactType IsImpact(List<HealthComponent> newVictims)
        {
            if (WorldImpact())
            {
                ApplyWorldCollisionDamage();
                return ImpactType.World;
            }
            else
            {
                if (canAttack)
                {
                    if (bodyHitboxgroup == null)
                    {
                        bodyHitboxgroup = GenerateHitBoxGroup(characterBody);
                    }
                    GenerateBodyAttack();

                    foreach (HealthComponent victim in victimsStruck)
                    {
                        if (!pastVictims.Contains(victim))
                        {
                            newVictims.Add(victim);
                            pastVictims.Add(victim);
                        }
                    }
                    allowedAttacks -= newVictims.Count;
                    if (newVictims.Count > 0)
                    {
                        return ImpactType.Enemy;
                    }
                }
                return ImpactType.NoImpact;
            }
        }

        /// <summary>
        /// Tests a sphere at the origin against the world layer. The radius is the largest child
        /// capsule radius, but never less than 1.
        /// </summary>
        private bool WorldImpact()
        {
            float radius = 1;
            CapsuleCollider[] colliders = characterBody.GetComponentsInChildren<CapsuleCollider>();
            foreach (CapsuleCollider collider in colliders)
            {
                if (collider.radius > radius)
                {
                    radius = collider.radius;
                }
            }
            if (Physics.OverlapSphere(origin.position, radius, LayerIndex.world.mask).Length != 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Clears this flight's victim lists and stops attacking. With false it also discards the
        /// throw info and leaves a third of the measured velocity; for example, 30 units/s becomes
        /// 10.
        /// </summary>
        private void EndThrow(bool stillThrow)
        {
            victimsStruck = new List<HealthComponent>();
            pastVictims = new List<HealthComponent>();
            canAttack = false;
            isBeingThrown = stillThrow;

            if (!stillThrow)
            {
                isThrownInfo = new ThrowInfo();
                SetVelocity(internalVelocity / 3f);
            }

        }

        #endregion
        #region ThrowControllerUtil

        /// <summary>
        /// Grabbing needs an activator with this component whose massLimit is at least this body's
        /// mass. For example, one Suspicious Cat gives a limit of 100, which can lift mass 100 but
        /// not 101.
        /// </summary>
        private bool CanGrab(GameObject activator)
        {
            if (!activator.gameObject)
                return false;

            ThrowabilityController controller = activator.GetComponent<ThrowabilityController>();

            if (!controller)
                return false;

            float activatorCanLift = controller.catPowerInfo.massLimit;

            if (activatorCanLift >= mass)
                return true;

            return false;
        }

        /// <summary>
        /// True when the activator is holding a passenger that has been held long enough. The check
        /// is made on the activator's own passenger, not on this body.
        /// </summary>
        private bool CanDrop(GameObject activator)
        {
            if (!activator.gameObject)
                return false;

            ThrowabilityController controller = activator.GetComponent<ThrowabilityController>();

            if (!controller)
                return false;

            if (controller.isHolding && controller.p_controller.canBeDropped)
            {
                return true;
            }
            return false;

        }

        /// <summary>
        /// Moves this body through whichever mover it has, trying each in turn when the previous
        /// one throws. The order is the CharacterMotor, then a RigidbodyMotor's rigidbody, then a
        /// plain Rigidbody. An additive move on a CharacterMotor goes through rootMotion, while an
        /// absolute move uses the kinematic motor's SetPosition.
        /// </summary>
        private void SetPosition(Vector3 position, bool additive)
        {
            if (additive)
            {
                try
                {
                    characterBody.characterMotor.rootMotion += position;
                }
                catch
                {
                    try
                    {
                        RigidbodyMotor RigidbodyMotor = characterBody.gameObject.GetComponent<RigidbodyMotor>();
                        RigidbodyMotor.rigid.position += position;
                    }
                    catch
                    {
                        Rigidbody rig = characterBody.gameObject.GetComponent<Rigidbody>();
                        rig.position += position;
                    }

                }
            }
            else
            {
                try
                {
                    characterBody.characterMotor.Motor.SetPosition(position, true);
                }
                catch
                {
                    try
                    {
                        RigidbodyMotor RigidbodyMotor = characterBody.gameObject.GetComponent<RigidbodyMotor>();
                        RigidbodyMotor.rigid.position = position;
                    }
                    catch
                    {
                        Rigidbody rig = characterBody.gameObject.GetComponent<Rigidbody>();
                        rig.position = position;
                    }
                }
            }

        }

        /// <summary>
        /// Sets velocity with the same fallback order as SetPosition: the CharacterMotor, then a
        /// RigidbodyMotor's rigidbody, then a plain Rigidbody.
        /// </summary>
        private void SetVelocity(Vector3 velocity)
        {
            try
            {
                characterBody.characterMotor.velocity = velocity;
            }
            catch
            {
                try
                {
                    RigidbodyMotor RigidbodyMotor = characterBody.gameObject.GetComponent<RigidbodyMotor>();
                    RigidbodyMotor.rigid.velocity = velocity;
                }
                catch
                {
                    Rigidbody rig = characterBody.gameObject.GetComponent<Rigidbody>();
                    rig.velocity = velocity;
                }
            }
        }
        /// <summary>
        /// Decides whether the activator may interact. Same-team grabs are refused on the Player
        /// team when team grabbing is disabled. The activator must qualify to grab. Its own
        /// droppable passenger is offered for dropping. A grab is refused if the activator is this
        /// body or already holding, or if this body is held, in flight, or holding the activator.
        /// </summary>
        public Interactability GetInteractability(Interactor activator)
        {
            if (activator && activator.gameObject && activator.GetComponent<ThrowabilityController>())
            {
                ThrowabilityController throwabilityController = activator.GetComponent<ThrowabilityController>();

                if (!teamCanBeGrabbed && teamIndex == TeamIndex.Player)
                {
                    Debug.Log(teamCanBeGrabbed);
                    if (throwabilityController.teamIndex == teamIndex)
                    {
                        return Interactability.Disabled;
                    }
                }

                if (throwabilityController.catPowerInfo.canGrab)
                {
                    if (isHeld && h_controller == throwabilityController && canBeDropped)
                    { return Interactability.Available; }
                    if ((activator.gameObject == gameObject) || throwabilityController.isHolding || (isHeld) || (isBeingThrown) || (throwabilityController == p_controller))
                    { return Interactability.Disabled; }
                    return Interactability.Available;
                }
            }
            return Interactability.Disabled;
        }

        /// <summary>
        /// Runs on the server only. A mass check comes first, then a holder that is not holding
        /// sends a grab (type 0). A holder whose droppable passenger is this body sends a drop
        /// (type 1).
        /// </summary>
        [Server]
        public void OnInteractionBegin(Interactor activator)
        {
            #region Bail
            if (!CanGrab(activator.gameObject))
                return;

            ThrowabilityController h_Controller = activator.GetComponent<ThrowabilityController>();
            if (!NetworkServer.active || !h_Controller)
            {
                return;
            }
            #endregion

            if (h_Controller.isHolding == false)
            {
                if (activator.GetComponent<CharacterBody>())
                {
                    SyncControllers(h_Controller.characterBody.gameObject, characterBody.gameObject, 0, null);
                }
            }
            if (h_Controller.isHolding == true && h_Controller == this.h_controller && canBeDropped)
            {
                SyncControllers(h_Controller.characterBody.gameObject, characterBody.gameObject, 1, null);
            }
        }

        /// <summary>
        /// Drop text takes precedence over grab text, which takes precedence over the refusal text.
        /// </summary>
        public string GetContextString(Interactor activator)
        {
            if (CanDrop(activator.gameObject))
            {
                return Language.GetString("DROP_CONTEXT");
            }
            else if (CanGrab(activator.gameObject))
            {
                return Language.GetString("GRAB_CONTEXT");
            }
            else
            {
                return Language.GetString("CANT_GRAB_CONTEXT");
            }
        }

        /// <summary>
        /// Makes this body the passenger of the given holder. Its colliders become triggers while
        /// carried, and both sides' link fields are filled.
        /// </summary>
        private void IsGrabbedBy(ThrowabilityController h_controller)
        {
            H_Set(h_controller);
            SetCollidersTrigger(this);

            h_controller.P_Set(this);
        }

        /// <summary>
        /// Unlinks both sides for a drop or throw. Each side is reset in its own try, so a failure
        /// on one still lets the other reset.
        /// </summary>
        private void IsThrownBy(ThrowabilityController h_controller)
        {
            try
            {
                H_Reset();
                UnsetCollidersTrigger(this);
            }
            catch
            {
                Debug.Log("Failed Resetting passenger's holder");
            }

            try
            {
                h_controller.P_Reset();
            }
            catch
            {
                Debug.Log("Failed Resetting holder's passenger");
            }
        }


        /// <summary>
        /// Replaces the holder's primary skill with the throw skill at contextual priority.
        /// UnsetThrowState removes the same override, so the two must stay paired.
        /// </summary>
        private void SetThrowState()
        {
            SkillLocator skillLocator = characterBody.gameObject.GetComponent<SkillLocator>();
            skillLocator.primary.SetSkillOverride(characterBody, ArmsMain.ThrowSkillDef, GenericSkill.SkillOverridePriority.Contextual);
        }

        private void UnsetThrowState()
        {
            SkillLocator skillLocator = characterBody.gameObject.GetComponent<SkillLocator>();
            skillLocator.primary.UnsetSkillOverride(characterBody, ArmsMain.ThrowSkillDef, GenericSkill.SkillOverridePriority.Contextual);
        }

        private static void SetCollidersTrigger(ThrowabilityController controller)
        {
            // The controller is resolved again through its network id to use this client's local
            // instance. The cast to CapsuleCollider holds because Start only adds capsules to the
            // list.
            ThrowabilityController theThrownController = ClientScene.FindLocalObject(controller.identity).GetComponent<ThrowabilityController>();
            List<Collider> theColliders = GetSwitchableColliders(theThrownController);

            foreach (CapsuleCollider collider in theColliders)
            {
                collider.isTrigger = true;
            }

        }

        private static void UnsetCollidersTrigger(ThrowabilityController controller)
        {
            ThrowabilityController theThrownController = ClientScene.FindLocalObject(controller.identity).GetComponent<ThrowabilityController>();
            List<Collider> theColliders = GetSwitchableColliders(theThrownController);

            foreach (CapsuleCollider collider in theColliders)
            {
                collider.isTrigger = false;
            }
        }

        public static List<Collider> GetSwitchableColliders(ThrowabilityController controller)
        {
            return controller.switchableColliders;
        }
        /// <summary>
        /// Always clears isHolding, but clears the passenger fields only when a passenger is set.
        /// </summary>
        public void P_Reset()
        {
            isHolding = false;
            if (p_controller)
            {
                p_controller = null;
                p_characterBody = null;
                p_origin = null;
                p_teamIndex = TeamIndex.None;
                p_mass = 0;
                p_identity = NetworkInstanceId.Invalid;
            }
        }

        public void H_Reset()
        {
            isHeld = false;
            canBeDropped = false;
            if (h_controller)
            {
                h_controller = null;
                h_characterBody = null;
                h_origin = null;
                h_teamIndex = TeamIndex.None;
                h_mass = 0;
                h_identity = NetworkInstanceId.Invalid;
            }
        }

        /// <summary>
        /// Always marks the holder as holding, but an existing passenger is never overwritten.
        /// P_Reset must come first to change passengers.
        /// </summary>
        public void P_Set(ThrowabilityController p_controller)
        {
            isHolding = true;
            if (!this.p_controller)
            {
                this.p_controller = p_controller;
                this.p_characterBody = p_controller.characterBody;
                this.p_origin = p_controller.origin;
                this.p_teamIndex = p_controller.teamIndex;
                this.p_mass = p_controller.mass;
                this.p_identity = p_controller.identity;
            }
        }

        /// <summary>
        /// Like P_Set, an existing holder is kept. isPickedUp is raised only when a new holder is
        /// stored.
        /// </summary>
        public void H_Set(ThrowabilityController h_controller)
        {
            isHeld = true;
            if (!this.h_controller)
            {
                this.h_controller = h_controller;
                this.h_characterBody = h_controller.characterBody;
                this.h_origin = h_controller.origin;
                this.h_teamIndex = h_controller.teamIndex;
                this.h_mass = h_controller.mass;
                this.h_identity = h_controller.identity;
                this.isPickedUp = true;
            }
        }
        #endregion

        #region Networking
        /// <summary>
        /// Registered in the static constructor. The Server-named action targets clients and
        /// carries the server's broadcast. The Client-named action targets the server and carries a
        /// client's request.
        /// </summary>
        public static IRpcAction<ArmInteraction> ServerupdateThrowabilityController { get; set; }
        public static IRpcAction<ArmInteraction> ClientupdateThrowabilityController { get; set; }

        /// <summary>
        /// Interaction codes: 0 is grab, 1 is drop and 2 is throw with an optional target. On the
        /// server, one message goes to each user whose current body has this component. On a
        /// client, the request goes to the server, whose handler calls this method again and so
        /// broadcasts it.
        /// </summary>
        public static void SyncControllers(GameObject h_user, GameObject p_user, int interactType, GameObject target)
        {
            if (NetworkServer.active)
            {
                foreach (NetworkUser user in NetworkUser.readOnlyInstancesList)
                {
                    if (user.GetCurrentBody() != null && user.GetCurrentBody().gameObject.GetComponent<ThrowabilityController>() != null)
                    {
                        ArmInteraction interaction = new ArmInteraction(h_user, p_user, interactType, target);
                        ServerupdateThrowabilityController.Invoke(interaction, user);
                    }
                }
            }
            else
            {
                ArmInteraction interaction = new ArmInteraction(h_user, p_user, interactType, target);
                ClientupdateThrowabilityController.Invoke(interaction, null);
            }
        }

        /// <summary>
        /// Registers both actions when the type is first used, so ArmsMain.miniRpc must exist by
        /// then.
        /// </summary>
        static ThrowabilityController()
        {
            ClientupdateThrowabilityController = ArmsMain.miniRpc.RegisterAction(Target.Server, (NetworkUser user, ArmInteraction serverData) =>
            {
                SyncControllers(serverData.h, serverData.p, serverData.i, serverData.t);
            });

            ServerupdateThrowabilityController = ArmsMain.miniRpc.RegisterAction(Target.Client, (NetworkUser user, ArmInteraction serverData) =>
            {
                // Applies a broadcast interaction to the local copies of holder and passenger.
                // Grab links them and overrides the skill. Drop clears the throw info, unlinks
                // them and restores the skill. Throw builds the throw from the holder's items and
                // aim, attaches the target, then unlinks them and restores the skill.
                if (!(serverData is null))
                {
                    ThrowabilityController h = serverData.h.GetComponent<ThrowabilityController>();
                    ThrowabilityController p = serverData.p.GetComponent<ThrowabilityController>();
                    int i = serverData.i;
                    GameObject t = serverData.t;
                    if (i == 0)
                    {
                        p.IsGrabbedBy(h);
                        h.SetThrowState();
                    }
                    if (i == 1)
                    {
                        p.isThrownInfo = new ThrowInfo();
                        p.IsThrownBy(h);
                        h.UnsetThrowState();
                    }
                    if (i == 2)
                    {

                        p.isThrownInfo = p.CalculateThrowInfo(h);
                        p.isThrownInfo.target = t;
                        p.IsThrownBy(h);
                        h.UnsetThrowState();
                    }
                }
            });
        }

        /// <summary>
        /// Builds a throw from the holder's current items and aim. Any targeter item makes it a
        /// tracker, and each modifier item type present adds one impact event. The velocity is a
        /// constant push along the aim of strength baseImpulse, and the duration is baseTime. A
        /// holder that cannot grab, or a null holder, yields an empty throw.
        /// </summary>
        private ThrowInfo CalculateThrowInfo(ThrowabilityController server_h_controller)
        {
            #region Calculate ThrowInfo
            if (!(server_h_controller is null))
            {
                ThrowabilityController h_controller = ClientScene.FindLocalObject(server_h_controller.identity).GetComponent<ThrowabilityController>();
                CatPowerInfo catPowerInfo = GetCatPowerInfo(h_controller);
                CatModifierCounts catCounts = catPowerInfo.catCounts;

                ThrowInfoHelper.ThrowType throwType;
                List<BaseEvent> impactEvents = new List<BaseEvent>();
                List<TimedEvent> timedEvents;
                float throwDuration;
                Vector3 initialImpulse;
                ThrowInfoHelper.ThrowInfoVelocity throwVelocityInfo;
                ThrowInfoHelper.ThrowInfoDamage throwDamageInfo;

                // Assign throw type based on cat
                if (catCounts.targeterCount > 0)
                {
                    throwType = ThrowType.tracker;
                }
                else
                {
                    throwType = ThrowType.standard;
                }

                // Create Impact Events for thrown cat
                {
                    if (catCounts.onKillCount > 0)
                    {
                        BaseEvent impactEvent = new OnKillEvent(h_controller.characterBody.gameObject);
                        impactEvents.Add(impactEvent);
                    }
                    if (catCounts.fireworkCount > 0)
                    {
                        BaseEvent impactEvent = new FireworkEvent(catCounts.fireworkCount, h_controller.characterBody.gameObject);
                        impactEvents.Add(impactEvent);
                    }
                    if (catCounts.squidCount > 0)
                    {
                        BaseEvent impactEvent = new SquidEvent(catCounts.squidCount, h_controller.characterBody.gameObject);
                        impactEvents.Add(impactEvent);
                    }
                }

                // Create Timed Events for thrown cat
                timedEvents = new List<TimedEvent>();
                if (catCounts.metronomeCount > 0)
                {
                    // The interval halves with each metronome stack: 1 s for one stack, 0.5 s for
                    // two and 0.25 s for three. One timed event wraps each impact event, so
                    // metronome items add nothing without an impact item.
                    float Interval = (1.0f) * Mathf.Pow(0.5f, catCounts.metronomeCount - 1);
                    foreach (BaseEvent impactEvent in impactEvents)
                    {
                        TimedEvent timedEvent = new TimedEvent(impactEvent, Interval);
                        timedEvents.Add(timedEvent);
                    }
                }

                // Base Velocity Info Component
                {
                    float distanceToTravel = 10f;
                    Vector3 aim = h_controller.characterBody.inputBank.aimDirection;
                    // The constant curves span keys 0 to 10, with direction fixed to the aim at
                    // release and magnitude fixed to baseImpulse.
                    throwVelocityInfo = new ThrowInfoVelocity()
                    {
                        initialImpulse = catPowerInfo.baseImpulse * aim,

                        drivenDirection = AnimationVector.Constant(0, distanceToTravel, aim),
                        drivenVelocity = AnimationCurve.Constant(0, distanceToTravel, catPowerInfo.baseImpulse)
                    };
                }

                // Base Damage Info Component
                {
                    // The damage stat is the holder's body damage at release time.
                    throwDamageInfo = new ThrowInfoDamage()
                    {
                        throwDuration = catPowerInfo.baseTime,
                        thrownDamage = h_controller.characterBody.damage,
                        thrower = h_controller,
                        impactEvents = impactEvents,
                        timedEvents = timedEvents,
                        throwType = throwType
                    };
                }
                if (catPowerInfo.canGrab)
                {
                    return new ThrowInfo(throwVelocityInfo, throwDamageInfo).InitiateThrow();
                }
                else
                {
                    return new ThrowInfo().InitiateThrow();
                }
            }
            else
            {
                return new ThrowInfo().InitiateThrow();

            }
            #endregion
        }
        /// <summary>
        /// Reads the item stacks of the local copy of the given controller and turns them into grab
        /// ability, mass limit, impulse and duration. If any lookup throws, for example for a
        /// missing item name or inventory, every count that is still zero stays zero. With all
        /// zeros the result is unable to grab, with every value 0.
        /// </summary>
        public CatPowerInfo GetCatPowerInfo(ThrowabilityController server_h_controller)
        {
            // Default var will always be zero
            int suspiciousCatCount = 0;
            int heavyCatCount = 0;
            int tallCatCount = 0;
            int targeterCatCount = 0;
            int onKillCatCount = 0;
            int fireworkCatCount = 0;
            int squidCatCount = 0;
            int metronomeCatCount = 0;

            int powerCount = 0;
            int velocityCount = 0;
            int timeCount = 0;
            #region Get Item Counts
            try
            {
                ThrowabilityController local_h_controller = ClientScene.FindLocalObject(server_h_controller.identity).GetComponent<ThrowabilityController>();

                suspiciousCatCount = local_h_controller.characterBody.inventory.GetItemCount(ArmsMain.NameIndexDict["Suspicious Cat"]);
                heavyCatCount = local_h_controller.characterBody.inventory.GetItemCount(ArmsMain.NameIndexDict["Heavy Cat"]);
                tallCatCount = local_h_controller.characterBody.inventory.GetItemCount(ArmsMain.NameIndexDict["Tall Cat"]);
                targeterCatCount = local_h_controller.characterBody.inventory.GetItemCount(ArmsMain.NameIndexDict["Cat Navigation Computer"]);
                onKillCatCount = local_h_controller.characterBody.inventory.GetItemCount(ArmsMain.NameIndexDict["Angry Cat"]);
                squidCatCount = local_h_controller.characterBody.inventory.GetItemCount(ArmsMain.NameIndexDict["Amphibious Cat"]);
                fireworkCatCount = local_h_controller.characterBody.inventory.GetItemCount(ArmsMain.NameIndexDict["Flying Cat"]);
                metronomeCatCount = local_h_controller.characterBody.inventory.GetItemCount(ArmsMain.NameIndexDict["Metronome Cat"]);
            }
            catch { }
            #endregion
            // Angry items count as power, Flying and Amphibious as velocity, and Navigation
            // Computer and Metronome as time.
            powerCount += onKillCatCount;
            velocityCount += fireworkCatCount + squidCatCount;
            timeCount += targeterCatCount + metronomeCatCount;

            #region Calculate Pickup Ability
            bool canPickUp = false;
            // Any item from the seven types listed above enables grabbing.
            if ((suspiciousCatCount + heavyCatCount + tallCatCount + powerCount + velocityCount + timeCount) > 0)
                canPickUp = true;
            #endregion

            #region Calculate Mass Limit
            // Example: one Suspicious Cat plus one Heavy Cat gives 100 + 500 = 600.
            float massLimit = 0;
            massLimit += powerCount * 50f;
            massLimit += velocityCount * 100f;
            massLimit += timeCount * 500f;
            massLimit += suspiciousCatCount * 100f;
            massLimit += heavyCatCount * 500f;
            massLimit += tallCatCount * 50f;
            #endregion

            #region Calculate Base Impulse
            float baseImpulse = 0;
            baseImpulse += powerCount * 10f;
            baseImpulse += velocityCount * 20f;
            baseImpulse += timeCount * 20f;
            baseImpulse += suspiciousCatCount * 20f;
            baseImpulse += heavyCatCount * 10f;
            baseImpulse += tallCatCount * 30f;
            // Continuing the example: (20 + 10) * 100 = 3000.
            baseImpulse *= 100f;
            #endregion

            #region Calculate Base Time
            // Continuing the example: 2.5 + 5 = 7.5 seconds of flight.
            float baseTime = 0;
            baseTime += powerCount * 1f;
            baseTime += velocityCount * 2f;
            baseTime += timeCount * 5f;
            baseTime += suspiciousCatCount * 2.5f;
            baseTime += heavyCatCount * 5f;
            baseTime += tallCatCount * 1f;
            #endregion

            CatModifierCounts catCounts = new CatModifierCounts()
            {
                targeterCount = targeterCatCount,
                onKillCount = onKillCatCount,
                fireworkCount = fireworkCatCount,
                squidCount = squidCatCount,
                metronomeCount = metronomeCatCount
            };
            return new CatPowerInfo()
            {
                canGrab = canPickUp,
                massLimit = massLimit,
                baseImpulse = baseImpulse,
                baseTime = baseTime,
                catCounts = catCounts,
            };
        }
        /// <summary>
        /// Adds a HitBoxGroup to the body with one hitbox per capsule, sphere and box collider
        /// under characterBody, triggers included. Each hitbox is on the projectile layer and
        /// scaled 15% past its collider. A capsule uses the larger of height and radius; for
        /// example, height 2 and radius 0.5 gives a 2.3 cube. With no colliders at all, one 3-unit
        /// box at the body root is used.
        /// </summary>
        private HitBoxGroup GenerateHitBoxGroup(CharacterBody body)
        {
            CapsuleCollider[] colliders = characterBody.GetComponentsInChildren<CapsuleCollider>();
            SphereCollider[] sphereColliders = characterBody.GetComponentsInChildren<SphereCollider>();
            BoxCollider[] boxColliders = characterBody.GetComponentsInChildren<BoxCollider>();

            HitBoxGroup hitBoxGroup = body.gameObject.AddComponent<HitBoxGroup>();
            hitBoxGroup.hitBoxes = new HitBox[colliders.Length + sphereColliders.Length + boxColliders.Length];

            int i = 0;
            foreach (CapsuleCollider collider in colliders)
            {
                float size;

                if (collider.height > collider.radius) { size = collider.height; }
                else { size = collider.radius; };

                GameObject hitBoxObject = new GameObject("CharacterHitBOx");
                hitBoxObject.transform.parent = collider.transform;
                hitBoxObject.transform.localPosition = new Vector3(0, 0, 0);
                hitBoxObject.transform.localRotation = Quaternion.identity;
                hitBoxObject.transform.localScale = Vector3.one * size * 1.15f;
                HitBox hitBox = hitBoxObject.AddComponent<HitBox>();
                hitBoxObject.layer = LayerIndex.projectile.intVal;

                hitBoxGroup.hitBoxes[i] = hitBox;
                i++;
            }
            foreach (SphereCollider collider in sphereColliders)
            {


                float size = collider.radius;


                GameObject hitBoxObject = new GameObject("CharacterHitBOx");
                hitBoxObject.transform.parent = collider.transform;
                hitBoxObject.transform.localPosition = new Vector3(0, 0, 0);
                hitBoxObject.transform.localRotation = Quaternion.identity;
                hitBoxObject.transform.localScale = Vector3.one * size * 1.15f;
                HitBox hitBox = hitBoxObject.AddComponent<HitBox>();
                hitBoxObject.layer = LayerIndex.projectile.intVal;

                hitBoxGroup.hitBoxes[i] = hitBox;
                i++;
            }
            foreach (BoxCollider collider in boxColliders)
            {
                GameObject hitBoxObject = new GameObject("CharacterHitBOx");
                hitBoxObject.transform.parent = collider.transform;
                hitBoxObject.transform.localPosition = new Vector3(0, 0, 0);
                hitBoxObject.transform.localRotation = Quaternion.identity;
                hitBoxObject.transform.localScale = collider.size * 1.15f;

                HitBox hitBox = hitBoxObject.AddComponent<HitBox>();
                hitBoxObject.layer = LayerIndex.projectile.intVal;

                hitBoxGroup.hitBoxes[i] = hitBox;
                i++;
            }
            hitBoxGroup.groupName = "bodyHitbox";
            if (hitBoxGroup.hitBoxes.Length == 0)
            {
                hitBoxGroup.hitBoxes = new HitBox[1];

                GameObject hitBoxObject = new GameObject("CharacterHitBOx");
                hitBoxObject.transform.parent = characterBody.transform;
                hitBoxObject.transform.localPosition = new Vector3(0, 0, 0);
                hitBoxObject.transform.localRotation = Quaternion.identity;
                hitBoxObject.transform.localScale = Vector3.one * 3f;
                HitBox hitBox = hitBoxObject.AddComponent<HitBox>();
                hitBoxObject.layer = LayerIndex.projectile.intVal;

                hitBoxGroup.hitBoxes[0] = hitBox;
            }

            return hitBoxGroup;
        }
        /// <summary>
        /// Fires a zero-damage overlap attack from this body under the holder's team. Its only
        /// purpose is to list the health components touching the hitboxes. The list is deduplicated
        /// afterwards because Fire appends to victimsStruck.
        /// </summary>
        private void GenerateBodyAttack()
        {
            OverlapAttack bodyAttack = new OverlapAttack();

            bodyAttack.attacker = characterBody.gameObject;
            bodyAttack.inflictor = characterBody.gameObject;
            bodyAttack.teamIndex = h_teamIndex;
            bodyAttack.damage = 0;
            bodyAttack.damageType = DamageType.SuperFriendlyFire;
            bodyAttack.hitBoxGroup = bodyHitboxgroup;
            bodyAttack.Fire(victimsStruck);

            HashSet<HealthComponent> set = new HashSet<HealthComponent>(victimsStruck);
            victimsStruck = new List<HealthComponent>(set);
        }
        /// <summary>
        /// Bounces the body off the world and damages it. A 3-unit sphere cast up to 8 units along
        /// the travel direction finds the surface. Reflecting the speed into the surface keeps the
        /// total speed and randomizes the direction. Damage is mass times that speed times the
        /// throw damage times 3/8000; for example, 100 * 40 * 12 * 0.000375 = 18.
        /// </summary>
        private void ApplyWorldCollisionDamage()
        {
            Vector3 finalVelocity;
            float currentMagnitude;
            Ray collisionRay = new Ray(origin.position, internalVelocity.normalized);
            if (Physics.SphereCast(collisionRay, 3f, out RaycastHit hitInfo, 8f, LayerIndex.world.mask))
            {
                Debug.Log("proper deflect");

                Vector3 hitNormal = hitInfo.normal.normalized;
                Vector3 normalBounce = -hitNormal.normalized;
                // currentMagnitude is the speed component pointing into the surface, and reversing
                // only that component reflects the velocity.
                currentMagnitude = Vector3.Dot(normalBounce, internalVelocity);

                Vector3 normalComponents = normalBounce * currentMagnitude;
                Vector3 tangentialComponents = internalVelocity - normalComponents;
                Vector3 reflectedVelocity = (tangentialComponents - normalComponents).normalized;
                finalVelocity = reflectedVelocity * internalVelocity.magnitude;

                // Deviation limits scale with the impact speed, and Lerp clamps the ratio to 0..1.
                // For example, 250 units/s into the wall gives limits of 5 and 20.
                float lowerLimit = Mathf.Lerp(0, 10f, currentMagnitude / 500f);
                float upperLimit = Mathf.Lerp(10f, 30f, currentMagnitude / 500f);

                finalVelocity = RandomVector.GetDeviatedVector(finalVelocity, lowerLimit, upperLimit);
            }
            else
            {
                // With no surface found along the travel direction, the body bounces straight back
                // with a wider random deviation.
                Debug.Log("Bad deflect");
                currentMagnitude = internalVelocity.magnitude;
                float lowerLimit = Mathf.Lerp(10f, 30f, currentMagnitude / 500f);
                float upperLimit = Mathf.Lerp(30f, 70f, currentMagnitude / 500f);


                finalVelocity = RandomVector.GetDeviatedVector(-internalVelocity, lowerLimit, upperLimit);
            }
            float totalDamage = Mathf.Abs(currentMagnitude);

            // The thrower is recovered from the throw info and resolved to its local instance.
            // Damage is attributed to the thrower and can crit on the thrower's roll.
            CharacterBody attackerBody = ClientScene.FindLocalObject(isThrownInfo.GetThrowController().identity).GetComponent<ThrowabilityController>().characterBody;

            float damageScale = 3f / 8000f;
            float bounceSpeedScale = 0.5f;

            float pointDamage = mass * totalDamage * isThrownInfo.GetDamage() * damageScale;
            Debug.Log(pointDamage);
            Debug.Log(currentMagnitude);

            bool crit = Util.CheckRoll(attackerBody.crit, attackerBody.master);
            float procCoef = 0.5f;
            DamageInfo info = new DamageInfo()
            {
                attacker = attackerBody.gameObject,
                inflictor = attackerBody.gameObject,
                damage = pointDamage,
                damageColorIndex = DamageColorIndex.Default,
                damageType = DamageType.FallDamage,
                crit = crit,
                dotIndex = DotController.DotIndex.None,
                force = Vector3.zero,
                position = origin.position,
                procChainMask = new ProcChainMask(),
                procCoefficient = procCoef
            };

            SafeTakeDamage(characterBody.healthComponent, info, teamIndex, attackerBody.teamComponent.teamIndex);

            // The bounce keeps half of the deviated velocity.
            SetVelocity(finalVelocity * bounceSpeedScale);

            ImpactManager();
        }

        /// <summary>
        /// Damages each new victim and this body like a collision. Every victim is expected to
        /// carry this component. hitOn is the closing speed toward the victim, or the full speed
        /// when moving away. With reduced mass mu = m1*m2/(m1+m2), the exchange is P = 2*mu*hitOn,
        /// and each side's velocity change is P divided by its own mass.
        /// </summary>
        private void ApplyAttack(List<HealthComponent> newVictims)
        {
            foreach (HealthComponent victim in newVictims)
            {
                Debug.Log("attacking " + victim.name);
                ThrowabilityController victim_controller = victim.gameObject.GetComponent<ThrowabilityController>();

                //How Heavy is the Victim?
                float theirMass = victim_controller.mass;

                //A Vector heading towards the victim
                Vector3 normalAim = (victim.transform.position - origin.position).normalized;
                //The Dot Product of that Normal and Thrower's current velocity
                float hitOn = Vector3.Dot(internalVelocity, normalAim);

                if (hitOn < 0)
                {
                    hitOn = internalVelocity.magnitude;
                }
                //The coefficient of Restitution in Relation to the Unity Physics Engine
                float c = 0.05f;
                float victimCanAttackBack = 1;

                //The coefficient of Restitution in Relation to the Character Controller, In nature this should be a much higher number
                float altC = 0.000025f;

                //Final Mass
                float finalMass = theirMass * mass / (theirMass + mass);

                //Imparted Velocity based on the Masses involved
                float ParticipatingVelocity = 2f * finalMass * hitOn;
                float OriginatingVelocity = (ParticipatingVelocity / mass);
                float AttackingVelocity = (ParticipatingVelocity / theirMass);

                //Damage Based on "Newton's Law"
                float victimRecievedDamage = (OriginatingVelocity) * isThrownInfo.GetDamage() * c;
                // With a damage stat of 10, victimRecievedDamage = 30 * 10 * 0.05 = 15 and
                // attackerRecievedDamage = 10 * 10 * 0.05 = 5. The first goes to this body and the
                // second goes to the victim.
                float attackerRecievedDamage = (AttackingVelocity) * isThrownInfo.GetDamage() * c;


                //Damage Taken in Falling | Note: Not currently logistically accurate for fall damage
                float victimFallDamage = (altC / (theirMass + mass)) * hitOn * hitOn * isThrownInfo.GetDamage();
                float actorFallDamage = theirMass * (mass - theirMass) * victimFallDamage;
                // Continuing the example: the base term is 0.000025/400 * 400 * 10 = 0.00025.
                // actorFallDamage is 300 * (-200) * 0.00025, clamped to 0, and causeFallDamage is
                // 100 * 200 * 0.00025 = 5.
                float causeFallDamage = mass * (theirMass - mass) * victimFallDamage;

                if (actorFallDamage < 0)
                {
                    actorFallDamage = 0;
                }
                if (causeFallDamage < 0)
                {
                    causeFallDamage = 0;
                }

                //There is a chance for actors not to take Damage based on the mass relations


                float inflictDamage = attackerRecievedDamage + causeFallDamage;
                // Continuing the example: the victim takes 5 + 5 = 10 and this body takes 15 + 0 =
                // 15.
                float receivedDamage = victimRecievedDamage + actorFallDamage;


                // The victim is pushed away from this body with strength P, and this body receives
                // the opposite force.
                Vector3 finalForce = ParticipatingVelocity * normalAim * victimCanAttackBack;

                //The attacker's Character Body Information
                CharacterBody attackerBody = ClientScene.FindLocalObject(isThrownInfo.GetThrowController().identity).GetComponent<ThrowabilityController>().characterBody;

                Debug.Log(victimRecievedDamage.ToString() + " - this - " + actorFallDamage.ToString());
                Debug.Log(attackerRecievedDamage.ToString() + " - victim - " + causeFallDamage.ToString());

                ///Final Damage and Knockback Output
                bool crit = Util.CheckRoll(attackerBody.crit, attackerBody.master);
                float procCoef = 0.5f;
                DamageInfo infoVictim = new DamageInfo()
                {
                    attacker = attackerBody.gameObject,
                    inflictor = attackerBody.gameObject,
                    damage = inflictDamage,
                    damageColorIndex = DamageColorIndex.Default,
                    damageType = DamageType.FallDamage,
                    crit = crit,
                    dotIndex = DotController.DotIndex.None,
                    force = finalForce,
                    position = victim_controller.origin.position,
                    procChainMask = new ProcChainMask(),
                    procCoefficient = 0
                };

                SafeTakeDamage(victim, infoVictim, victim_controller.teamIndex, attackerBody.teamComponent.teamIndex);

                DamageInfo infoSelf = new DamageInfo()
                {
                    attacker = attackerBody.gameObject,
                    inflictor = attackerBody.gameObject,
                    damage = receivedDamage,
                    damageColorIndex = DamageColorIndex.Default,
                    damageType = DamageType.FallDamage,
                    crit = crit,
                    dotIndex = DotController.DotIndex.None,
                    force = -finalForce,
                    position = origin.position,
                    procChainMask = new ProcChainMask(),
                    procCoefficient = procCoef
                };

                SafeTakeDamage(characterBody.healthComponent, infoSelf, teamIndex, attackerBody.teamComponent.teamIndex);

                ImpactManager();
            }
        }
        /// <summary>
        /// On the Player team with team harm disabled, a hit from the same team still goes through
        /// but with zero damage, no damage over time and no procs. Every other hit passes
        /// unchanged.
        /// </summary>
        private void SafeTakeDamage(HealthComponent victim, DamageInfo info, TeamIndex thisIndex, TeamIndex attackerIndex)
        {
            if (!teamCanBeHarmed && thisIndex == TeamIndex.Player)
            {
                if (thisIndex == attackerIndex)
                {
                    info.damage = 0;
                    info.damageType = DamageType.SuperFriendlyFire;
                    info.dotIndex = DotController.DotIndex.None;
                    info.procCoefficient = 0;
                    victim.TakeDamage(info);
                }
                else
                {
                    victim.TakeDamage(info);
                }
            }
            else
            {
                victim.TakeDamage(info);
            }
        }
        #endregion

        #region hooks

        /// <summary>
        /// Hook on MapZone.TryZoneStart. It runs the original first, then stops any throw in flight
        /// for the collider's body and zeroes its velocity. Colliders whose object has no
        /// controller make the access throw, and the exception is swallowed.
        /// </summary>
        public static void IsThrowFall(On.RoR2.MapZone.orig_TryZoneStart orig, MapZone self, Collider other)
        {
            orig(self, other);
            try
            {
                ThrowabilityController theThrownController = other.gameObject.GetComponent<ThrowabilityController>();
                if (theThrownController.isBeingThrown)
                {
                    theThrownController.EndThrow(false);
                    theThrownController.SetVelocity(Vector3.zero);
                    return;
                }
            }
            catch { }
        }

        #endregion

        public string GetDisplayName()
        {
            return Language.GetString("GRAB_INTERACTION");
        }

        /// <summary>
        /// Interactability is never exempted from the interactor's spherecast.
        /// </summary>
        public bool ShouldIgnoreSpherecastForInteractibility(Interactor activator)
        {
            return false;
        }

        public bool ShouldShowOnScanner()
        {
            return false;
        }

        /// <summary>
        /// Registers this instance with InstanceTracker while enabled. OnDisable removes it, so the
        /// two must stay paired.
        /// </summary>
        public void OnEnable()
        {
            InstanceTracker.Add(this);
        }

        public void OnDisable()
        {
            InstanceTracker.Remove(this);
        }

        /// <summary>
        /// This behaviour's network traffic uses the default reliable channel.
        /// </summary>
        public override int GetNetworkChannel()
        {
            return QosChannelIndex.defaultReliable.intVal;
        }

        /// <summary>
        /// Called at the end of Start, so the team flags reflect the config at spawn time.
        /// </summary>
        private void Config()
        {
            teamCanBeGrabbed = ArmsMain.teamCanBeGrabbed.Value;
            teamCanBeHarmed = ArmsMain.teamCanBeHarmed.Value;
        }
        /// <summary>
        /// Result of IsImpact. World ends the flight, Enemy means new victims were hit this step,
        /// and NoImpact means neither.
        /// </summary>
        public enum ImpactType : sbyte
        {
            World,
            Enemy,
            NoImpact
        }
    }
}
