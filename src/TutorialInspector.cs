/*
 * Runs the movement tutorial as a chain of states on a StateMachine ticked every frame. A scene
 * load's BEGIN phase enters init, which spawns a helper trail on Player1, and its END phase starts
 * the messages. Each state handles the machine's INIT, PROGRESS, DONE and DEINIT phases: PROGRESS
 * waits on a timer or an input callback before calling StateAccomplished, and DONE changes to the
 * next state. OnChangeRequest tells listeners which control buttons to show or blink. The final
 * state opens the gates and waits on a trigger that records the tutorial as done and calls
 * MissionSetup.
 */
using UnityEngine;

public class TutorialInspector : MonoBehaviour {

	public delegate void TutorialInputChange(CommonInputControllErTutorialEvents evt);
	/// <summary>
	/// Initialized with an empty delegate so raising it needs no null check when nobody listens.
	/// </summary>
	public event TutorialInputChange OnChangeRequest = delegate { };
	
	
	public GameObject helperTrail;
	public TutorialTrigger triggerCollider;
	public Rigidbody2D gateLeft;
	public Rigidbody2D gateRight;
	public ParticleSystem neonArrows;
	public ParticleSystem neonArrows2;
	public GameObject gateLock;


		/// <summary>
		/// Starts in state 0, which is TutorialState.init, in the PROGRESS phase.
		/// </summary>
		private StateMachine _stateMachine = new StateMachine(0, StateMachine.StateMachinePhase.PROGRESS);
		private TutorialState tutorialState;

		// Use this for initialization
		void Start () {
			// Subscribed here and removed in OnDestroy; the scene-manager handler is removed only
			// while Singleton is still valid.
			_stateMachine.OnProcessStateAndPhase += OnProcessStateAndPhase;
			Singleton.ScenesManager.OnSceneLoad += ScenesManager_OnSceneLoad;
		}

		protected void OnDestroy() {
			_stateMachine.OnProcessStateAndPhase -= OnProcessStateAndPhase;
			
			if (Singleton.IsValid)
			{
			Singleton.ScenesManager.OnSceneLoad -= ScenesManager_OnSceneLoad;
			}
		}

		/// <summary>
		/// init (the helper trail on Player1) is entered at BEGIN, once the player has spawned; the
		/// tutorial messages start only when a scene load reaches its END phase.
		/// </summary>
		void ScenesManager_OnSceneLoad (ScenesManager.ESceneType scene, ScenesManager.LevelStatePhase phase) {
			if (phase == ScenesManager.LevelStatePhase.BEGIN) {
				ChangeState(TutorialState.init);
			}
			if (phase == ScenesManager.LevelStatePhase.END) {
				ChangeState(TutorialState.helloMsg);
			}
		}


		public void Update() {
			if (_stateMachine != null)
			{
				_stateMachine.Update();
			}
		}

		void OnProcessStateAndPhase(StateMachine.StatePhaseDesc statePhaseDesc) {
			// The machine stores states as ints; the cast back lets the switch use the enum names.
			tutorialState = (TutorialState)statePhaseDesc.state;

			switch (tutorialState) {
					
					case TutorialState.init:
							switch (statePhaseDesc.phase) {
								case StateMachine.StateMachinePhase.INIT:
										// Parented to Player1's transform so the trail moves with
										// the player.
										Instantiate( helperTrail, Singleton.GameManager.battleInspector.Player1.transform );
									break;
								
								case StateMachine.StateMachinePhase.PROGRESS:
									break;
								
								case StateMachine.StateMachinePhase.DONE:
									break;
								
								case StateMachine.StateMachinePhase.DEINIT:
									break;
							}
						break;
					
					case TutorialState.helloMsg:
							switch (statePhaseDesc.phase) {
							
								case StateMachine.StateMachinePhase.INIT:
										Singleton.GuiManager.ShowSimpleMessageText("Welcome to Super Hero Fight Club.", false, false);
									break;
								
								case StateMachine.StateMachinePhase.PROGRESS:
									// The welcome text stays 1.5 seconds before the state
									// completes.
									if (statePhaseDesc.timeInPhase >= 1.5f)
										_stateMachine.StateAccomplished();
									break;
								
								case StateMachine.StateMachinePhase.DONE:
									// As in every lesson state, DONE hands straight off to the
									// next state.
									ChangeState(TutorialState.LeftControll);
									break;
								
								case StateMachine.StateMachinePhase.DEINIT:
										// Several states show their follow-up text or button
										// change in DEINIT rather than in INIT.
										Singleton.GuiManager.ShowSimpleMessageText("You will learn how to control your character. ", false, false);
									break;
						}
						break;

					case TutorialState.LeftControll:
							switch (statePhaseDesc.phase) {
								case StateMachine.StateMachinePhase.INIT:
										break;
								
								case StateMachine.StateMachinePhase.PROGRESS:
									// Waits 2 seconds before asking for input.
									if (statePhaseDesc.timeInPhase >= 2f)
										_stateMachine.StateAccomplished();
									break;
								
								case StateMachine.StateMachinePhase.DONE:
									ChangeState(TutorialState.waitForLeft);
									break;
								
								case StateMachine.StateMachinePhase.DEINIT:
										// Limits the shown controls to the left button before the
										// instruction appears.
										OnChangeRequest(CommonInputControllErTutorialEvents.showOnlyLeft);
										Singleton.GuiManager.ShowSimpleMessageText("Hold left button to fly left.", false, true);
									break;
						}
						break;
					
					case TutorialState.waitForLeft:
							switch (statePhaseDesc.phase) {
								case StateMachine.StateMachinePhase.INIT:
										// PROGRESS does nothing here; the state completes only
										// when the click handler fires, unsubscribes itself and
										// calls StateAccomplished.
										Singleton.GameManager.battleInspector.Player1.GetComponent<CharacterInputControl>().OnTutorialButtonClick += TutorialInspector_OnTutorialButtonClick;
										OnChangeRequest(CommonInputControllErTutorialEvents.blinkLeft);
									break;
								
								case StateMachine.StateMachinePhase.PROGRESS:
									break;
								
								case StateMachine.StateMachinePhase.DONE:
										// Stops the blinking before moving on to the 2-second
										// follow-up state.
										OnChangeRequest(CommonInputControllErTutorialEvents.hideBlink);
									ChangeState(TutorialState.waitForLeft2);
									break;
								
								case StateMachine.StateMachinePhase.DEINIT:
									break;
						}
						break;

					
					case TutorialState.waitForLeft2:
							switch (statePhaseDesc.phase) {
								case StateMachine.StateMachinePhase.INIT:
									break;
								
								case StateMachine.StateMachinePhase.PROGRESS:
									// Strict comparison, so this state completes once more than 2
									// seconds have passed.
									if (statePhaseDesc.timeInPhase > 2f)
										_stateMachine.StateAccomplished();
									break;
								
								case StateMachine.StateMachinePhase.DONE:
										// The praise is shown as the left lesson ends, just before
										// the right lesson begins.
										Singleton.GuiManager.ShowSimpleMessageText("Well done!", false, true);
									
									ChangeState(TutorialState.RightControll);
									break;
								
								case StateMachine.StateMachinePhase.DEINIT:
									break;
						}
						break;
					
					case TutorialState.RightControll:
							switch (statePhaseDesc.phase) {
								case StateMachine.StateMachinePhase.INIT:
									Singleton.GameManager.battleInspector.Player1.GetComponent<CharacterInputControl>().StunCharacter(0.1f);
									// Hides every button between the lessons; the right button is
									// shown again in DEINIT.
									OnChangeRequest(CommonInputControllErTutorialEvents.showNone);

									break;
								
								case StateMachine.StateMachinePhase.PROGRESS:
									if (statePhaseDesc.timeInPhase >= 2f)
										_stateMachine.StateAccomplished();
									break;
								
								case StateMachine.StateMachinePhase.DONE:
									ChangeState(TutorialState.waitForRight);
									break;
								
								case StateMachine.StateMachinePhase.DEINIT:
										OnChangeRequest(CommonInputControllErTutorialEvents.showOnlyRight);
										Singleton.GuiManager.ShowSimpleMessageText("Hold right button to fly right.", false, true);
									break;
						}
						break;
					
					case TutorialState.waitForRight:
							switch (statePhaseDesc.phase) {
								case StateMachine.StateMachinePhase.INIT:
											// Same click wait as waitForLeft; the handler removes
											// itself, so each wait state holds one subscription at
											// a time.
											Singleton.GameManager.battleInspector.Player1.GetComponent<CharacterInputControl>().OnTutorialButtonClick += TutorialInspector_OnTutorialButtonClick;
											OnChangeRequest(CommonInputControllErTutorialEvents.blinkRight);
									break;
								
								case StateMachine.StateMachinePhase.PROGRESS:
									break;
								
								case StateMachine.StateMachinePhase.DONE:
										OnChangeRequest(CommonInputControllErTutorialEvents.hideBlink);
									ChangeState(TutorialState.waitForRight2);
									break;
								
								case StateMachine.StateMachinePhase.DEINIT:
									break;
						}
						break;

					
					case TutorialState.waitForRight2:
							switch (statePhaseDesc.phase) {
							case StateMachine.StateMachinePhase.INIT:
								break;
							
							case StateMachine.StateMachinePhase.PROGRESS:
								if (statePhaseDesc.timeInPhase > 2f)
									_stateMachine.StateAccomplished();
								break;
							
							case StateMachine.StateMachinePhase.DONE:
									// The praise is shown as the right lesson ends, just before
									// the turbo lesson.
									Singleton.GuiManager.ShowSimpleMessageText("Verry good!", false, true);
								
								ChangeState(TutorialState.turbo);
								break;
							
							case StateMachine.StateMachinePhase.DEINIT:
								break;
						}
						break;
					
					case TutorialState.turbo:
							switch (statePhaseDesc.phase) {
								case StateMachine.StateMachinePhase.INIT:
									Singleton.GameManager.battleInspector.Player1.GetComponent<CharacterInputControl>().StunCharacter(0.1f);
									Singleton.GuiManager.ShowSimpleMessageText("Hold Both buttons to fly forward!", false, true);

									break;
								
								case StateMachine.StateMachinePhase.PROGRESS:
									// Completes on the first PROGRESS pass, so turbo goes straight
									// on to DONE.
									_stateMachine.StateAccomplished();
									break;
								
								case StateMachine.StateMachinePhase.DONE:
									ChangeState(TutorialState.waitForTurbo);
									break;
								
								case StateMachine.StateMachinePhase.DEINIT:
										// Shows both buttons and sets both blinking for the
										// hold-both lesson.
										OnChangeRequest(CommonInputControllErTutorialEvents.showBoth);
										OnChangeRequest(CommonInputControllErTutorialEvents.blinkRight);
										OnChangeRequest(CommonInputControllErTutorialEvents.blinkLeft);
									break;
							}
						break;
					
					case TutorialState.waitForTurbo:
						switch (statePhaseDesc.phase) {
							case StateMachine.StateMachinePhase.INIT:
								// Completed by Player1's OnFullSpeed callback, whose handler
								// unsubscribes itself.
								Singleton.GameManager.battleInspector.Player1.GetComponent<CharacterInputControl>().OnFullSpeed += TutorialInspector_OnFullSpeed;
								break;
							
							case StateMachine.StateMachinePhase.PROGRESS:
								break;
							
							case StateMachine.StateMachinePhase.DONE:
									OnChangeRequest(CommonInputControllErTutorialEvents.hideBlink);
								// Moves to lastMsg only once timeInPhase reaches 0.5; before that
								// this DONE pass only hides the blink.
								if (statePhaseDesc.timeInPhase >= 0.5f) {
										Singleton.GuiManager.ShowSimpleMessageText("Remember: character won’t fly if you don’t hold any button.", false, true);
									ChangeState(TutorialState.lastMsg);
								}
								break;
							
							case StateMachine.StateMachinePhase.DEINIT:
								break;
						}
						break;
					
					
					case TutorialState.lastMsg:
						switch (statePhaseDesc.phase) {
							case StateMachine.StateMachinePhase.INIT:
								break;
							
							case StateMachine.StateMachinePhase.PROGRESS:
								// The reminder stays 2 seconds before the exit opens.
								if (statePhaseDesc.timeInPhase >= 2)
									_stateMachine.StateAccomplished();
								break;
							
							case StateMachine.StateMachinePhase.DONE:

									OnChangeRequest(CommonInputControllErTutorialEvents.hideBlink);
									Singleton.GuiManager.ShowSimpleMessageText("Fly upward to start your first fight!", false, true);
								// Opens the exit: removes the lock, starts both arrow effects, and
								// makes both gates non-kinematic with trigger colliders, so they
								// no longer block movement.
								gateLock.SetActive(false);
								neonArrows.Play(true);
								neonArrows2.Play(true);
								gateLeft.isKinematic = false;
								gateLeft.GetComponent<BoxCollider2D>().isTrigger = true;
									
									gateRight.isKinematic = false;
									gateRight.GetComponent<BoxCollider2D>().isTrigger = true;

								// Subscribed just before entering end, which has no case in the
								// switch, so from here the tutorial waits on the trigger alone.
								triggerCollider.OnTutorialTriggerEvent += Collider_OnTutorialTriggerEvent;
								ChangeState(TutorialState.end);
								break;
							
							case StateMachine.StateMachinePhase.DEINIT:
								break;
						}
						break;
					
		}

		}

		void TutorialInspector_OnTutorialButtonClick () {
				// Removes itself first, so a later click cannot complete a following state.
				Singleton.GameManager.battleInspector.Player1.GetComponent<CharacterInputControl>().OnTutorialButtonClick -= TutorialInspector_OnTutorialButtonClick;
			_stateMachine.StateAccomplished();
		}

		void Collider_OnTutorialTriggerEvent () {
			// Unsubscribes first, so repeated trigger entries record completion and set up the
			// mission only once.
			triggerCollider.OnTutorialTriggerEvent -= Collider_OnTutorialTriggerEvent;

				Singleton.DataManager.ProfileManager.Writer.SetTutorialStatus(DataManager.ProfileDataManager.TutorialStatusEnum.KNOW_HOW_DONE);
				Singleton.GameManager.MissionSetup( "Tutorial" );
		}

		void TutorialInspector_OnFullSpeed () {
				Singleton.GameManager.battleInspector.Player1.GetComponent<CharacterInputControl>().OnFullSpeed -= TutorialInspector_OnFullSpeed;
			_stateMachine.StateAccomplished();
		}

		private void ChangeState(TutorialState state){
			// Single point where the private enum is turned into the machine's int states.
			_stateMachine.ChangeState((int)state, false);
		}


		/// <summary>
		/// Order matters: the values are the ints the machine stores, and init must stay 0 to match
		/// the machine's initial state.
		/// </summary>
		private enum TutorialState {
			init = 0,
			helloMsg,
			LeftControll,
			waitForLeft,
			waitForLeft2,
			RightControll,
			waitForRight,
			waitForRight2,
			turbo,
			waitForTurbo,
			lastMsg,
			end
		}

		/// <summary>
		/// Commands sent through OnChangeRequest to whatever shows the on-screen buttons.
		/// </summary>
		public enum CommonInputControllErTutorialEvents {

			showOnlyLeft,
			showOnlyRight,
			showBoth,
			showNone,
			blinkRight,
			blinkLeft,
			hideBlink
		}


}
