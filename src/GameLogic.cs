
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A MonoBehaviour that determines the overall Game State and fires off different MechanicLogic
/// per the rules of the game.
/// </summary>
public class GameLogic : MonoBehaviour
{
	/// <summary>
	/// States only move forward, from Initializing through Loading to Running. Saving is allowed
	/// only in Running.
	/// </summary>
	public enum GameState
	{
		Initializing,
		Loading,
		Running
	}

	/**
	 * The Overall Game State
	 */
	private GameState gameState;

	/**
	 * The RecipeBook that holds all valid recipes
	 */
	[Header("Asset Files")]
	public RecipeBook recipeBook;

	/**
	 * A reference to the characterInteractions dictionary that holds possible interactions
	 */
	[Tooltip("CharacterInteractionsAsset.asset from Assets/Data")]
	public CharInteractionsMap characterInteractions;

	/**
	 * A reference to the Primary UI canvas
	 */
	[Header("System References")]
	[Tooltip("The Primary UI Canvas")]
	public Canvas canvas;

	/**
	 * A reference to the Loading Screen that will hide once the game has loaded
	 */
	[Tooltip("The Loading Screen")]
	public LoadingScreen loadingScreen;

	/**
	 * A reference to the InputHandler to keep track of when input is enabled when
	 * loading a scene.
	 */
	[Tooltip("A reference to the InputHandler System to enable/disable it based on game state")]
	public InputHandler inputHandler;

	/**
	 * A reference to the GameSerializer that will save the Scene on exit
	 */
	[Tooltip("The GameSerializer that will save the current Scene")]
	public GameSerializer gameSerializer;

	/**
	 * A reference to the GameFabricator that will build the Scene from saved data
	 */
	[Tooltip("The GameFabricator that will re-create the Scene from the saved GameData")]
	public GameFabricator gameFabricator;

	[Tooltip("The game's AudioPlayer")]
	public AudioPlayer audioPlayer;

	[SerializeField]
	private CharacterList characterList;

	[SerializeField]
	private FTUEInstruction[] ftueInstructions;

	[Header("Scene Configuration")]

	/**
	 * A boolean that is used to determine if draggables will animate their initial fall
	 */
	[Tooltip("If checked, Draggables will animate their initial fall")]
	[SerializeField]
	private bool animateDraggablesOnLoad;

	/// <summary>
	/// The name of the character to present the FTUE
	/// </summary>
	[Tooltip("The name of the Character who will be presenting the FTUE")]
	[SerializeField]
	private string ftueCharacterName;

	/**
	 * A boolean that decides if the GameFabricator will fabricate a saved game scene
	 */
	[Tooltip("If set, the GameFabricator will read the saved data and re-create the Scene accordingly")]
	public bool rememberGameState;

	/**
	 * A reference to the SceneNavigator that will cause this scene to end. To listen to
	 * when the Scene will change, so a "Save" action can be done
	 */
	[Tooltip("The SceneNavigator that will cause this Scene to exit")]
	[SerializeField]
	private SceneNavigator exitSceneNavigator;

	/**
	 * The layer to set the Floors to
	 */
	[Tooltip("The Layer to set all the Floors to")]
	public LayerMask floorsLayer;
	
	/**
	 * The layer to set the Surfaces to
	 */
	[Tooltip("The Layer to set all the Surfaces to")]
	public LayerMask surfacesLayer;

	/**
	 * A reference to the FTUEController if one was set
	 */
	[Tooltip("The FTUE to run at the start of the game")]
	public FTUE initialFTUE;

	/**
	 * A list of ScreenScrollers that should scroll.
	 */
	[Tooltip("The ScreenScrollers present in this game")]
	public List<ScreenScroller> screenScrollers;

	/**
	 * The version of the data that will not be loaded - you will officially "reset". Usually upon schema changes.
	 */
	[Tooltip("To be used by a programmer only. If the saved game data is at a version lower than the one specified, the data is reset.")]
	[SerializeField]
	private string dataResetThresholdVersion;

	[Tooltip("The time scaling factor to run the game at - a.k.a slomo")]
	public float timeScale = 1f;

	/// <summary>
	/// The farthest to the camera any object can be calculated to be (for scaling purposes)
	/// </summary>
	[Tooltip("The farthest to the camera any object can be calculated to be")]
	public float maxZ = 4f;

	/// <summary>
	/// The closest to the camera any object can be calculated to be (for scaling purposes)
	/// </summary>
	[Tooltip("The closest to the camera any object can be calculated to be")]
	public float minZ = -3f;

	/// <summary>
	/// Order matters. The canvas, input and sound effects are all switched off before loading
	/// starts, so nothing can be touched or heard while the scene is restored.
	/// </summary>
	private void Awake()
	{
		gameState = GameState.Initializing;

		canvas.enabled = false;

		inputHandler.EnableInputs = false;

		audioPlayer.MuteSFX();

		// Draggables placed during loading drop silently. The first tap lifts this.
		Draggable.shouldMuteOnStart = true;
		Draggable.shouldAnimateOnInitialDrop = animateDraggablesOnLoad;

		loadingScreen.gameObject.SetActive(true);
		loadingScreen.OnHiddenEvent += OnLoadingScreenHidden;
		// The coroutine runs only up to its first yield here, setting Loading. The rest of Awake,
		// including World and recipe setup, finishes before any saved data is read.
		StartCoroutine(LoadGame());

		var pan = Camera.main.GetComponent<Pan>();
		pan.Initialize();

		/**
		 * Persist the layer settings in the World so they are accessible anywhere
		 */
		var minBounds = (Vector3)pan.MinBounds;
		// The Pan bounds are 2D, so z is filled from minZ and maxZ (-3 to 4 by default) for depth
		// scaling.
		minBounds.z = minZ;

		var maxBounds = (Vector3)pan.MaxBounds;
		maxBounds.z = maxZ;

		World.Initialize(floorsLayer, surfacesLayer, audioPlayer, minBounds, maxBounds);

		recipeBook.InitializeRecipes();
		characterInteractions.Initialize();

		if (initialFTUE)
		{
			initialFTUE.OnCompletedEvent += OnCompletedFTUE;
		}

		Draggable.OnAnyDraggedStartEvent += EnableScrollers;
		Draggable.OnAnyDraggedEndEvent += DisableScrollers;

		// The handler unsubscribes itself, so it runs on the first tap only.
		InputHandler.OnTapStartSuperEvent += OnFirstInteraction;

		if (exitSceneNavigator)
		{
			exitSceneNavigator.OnGoingToNavigateSceneEvent += OnExit;
		}
		else
		{
			Debug.LogError("Please wire up the Exit Button to the GameLogic component.");
		}
	}

	private void Start()
	{
		
	}

	private void OnFirstInteraction(RaycastHit2D hit)
	{
		Draggable.shouldMuteOnStart = false;
		Draggable.shouldAnimateOnInitialDrop = true;
		InputHandler.OnTapStartSuperEvent -= OnFirstInteraction;
	}

	/// <summary>
	/// A coroutine that loads the state of the current Game if the game's data is present,
	/// resetting the saved data first when it is missing or older than the threshold version.
	/// It waits one frame before loading and hides the loading screen when done.
	/// </summary>
	private IEnumerator LoadGame()
	{
		gameState = GameState.Loading;

		yield return null;

		if (rememberGameState)
		{
			GameData gameData = gameSerializer.DeserializeGameData();

			// A missing save always forces a reset. The short-circuit then keeps GetVersion from
			// being called on null.
			bool shouldResetData = gameData == null;

			// An empty threshold turns the version check off. Values are compared as
			// System.Version, so a save at 1.2 is below a threshold of 1.10 and gets reset. A
			// threshold that does not parse throws.
			if (!dataResetThresholdVersion.Equals(string.Empty))
			{
				var resetVersion = new System.Version(this.dataResetThresholdVersion);
				shouldResetData = shouldResetData || gameData.GetVersion() < resetVersion;
				Debug.Log("Force reset data due to new data version");
			}

			if (shouldResetData)
			{
				// The save is re-read after the reset so fabrication uses the reset data. If it is
				// still null, nothing is fabricated.
				gameSerializer.ResetData();
				gameData = gameSerializer.DeserializeGameData();
			}

			var prefabLocationMap = recipeBook.prefabLocationData.ToDictionary();

			if (gameData != null)
			{
				// Fabrication finishes before the loading screen starts to hide.
				yield return StartCoroutine(gameFabricator.Fabricate(gameData, prefabLocationMap));
			}
			else
			{
				Debug.LogError("The save file is corrupt. The previous save file will be loaded.");
			}
		}
		else
		{
			// Without saved state, the draggables already placed in the scene are treated as
			// freshly spawned.
			var draggables = FindObjectsOfType<Draggable>();

			foreach (var draggable in draggables)
			{
				draggable.Spawned();
			}
		}

		loadingScreen.AnimateHide();
	}

	/// <summary>
	/// Snap points and locked sections are set up only after the scene is built and the loading
	/// screen is gone.
	/// </summary>
	private void OnLoadingScreenHidden()
	{
		var snapPoints = FindObjectsOfType<SnapPoint>();

		foreach (var snapPoint in snapPoints)
		{
			snapPoint.Initialize();
		}

		var lockedSections = FindObjectsOfType<LockedSection>();

		foreach (var lockedSection in lockedSections)
		{
			lockedSection.Initialize();
		}
		
		canvas.enabled = true;
		inputHandler.EnableInputs = true;

		// During an unfinished FTUE, input stays off until OnCompletedFTUE turns it back on and
		// resets the tap timeout.
		if (initialFTUE && !initialFTUE.HasCompleted)
		{
			inputHandler.EnableInputs = false;
			inputHandler.SetTapTimeout(initialFTUE.TapTimeout);

			var ftueCharacter = characterList.GetCharacterByName(ftueCharacterName);
			var ftueCharacterAnimator = ftueCharacter.GetComponent<Animator>();
			
			foreach (var ftueInstruction in ftueInstructions)
			{
				ftueInstruction.animator = ftueCharacterAnimator;
			}

			audioPlayer.UnmuteSFX();
			initialFTUE.StartRunning();
		}
		else
		{
			inputHandler.EnableInputs = true;	
			audioPlayer.SetPreferredSFXMuteState();
		}

		// Until this point SaveGame writes nothing, so an exit, pause or quit during loading
		// cannot save a half-built scene.
		gameState = GameState.Running;
	}

	private void OnCompletedFTUE()
	{
		inputHandler.ResetTapTimeout();
		inputHandler.EnableInputs = true;
		audioPlayer.SetPreferredSFXMuteState();
	}

	private void Update()
	{
		// This is applied every frame, so changes to timeScale take effect live and override other
		// writes to Time.timeScale.
		Time.timeScale = timeScale;
	}

	/// <summary>
	/// The Draggable events are static and outlive this object, so the handlers must be removed
	/// here.
	/// </summary>
	private void OnDestroy()
	{
		if (initialFTUE)
		{
			initialFTUE.OnCompletedEvent -= OnCompletedFTUE;
		}

		Draggable.OnAnyDraggedStartEvent -= EnableScrollers;
		Draggable.OnAnyDraggedEndEvent -= DisableScrollers;
		InputHandler.OnTapStartSuperEvent -= OnFirstInteraction;

		loadingScreen.OnHiddenEvent -= OnLoadingScreenHidden;
		if (exitSceneNavigator)
		{
			exitSceneNavigator.OnGoingToNavigateSceneEvent -= OnExit;
		}
	}

	/// <summary>
	/// Each drag builds a new getter that captures the dragged item. With an empty list, the error
	/// is logged and nothing scrolls.
	/// </summary>
	private void EnableScrollers(Draggable target)
	{
		if (screenScrollers.Count == 0)
		{
			Debug.LogError("Please wire up the ScreenScrollers to the GameLogic component.");
		}

		System.Func<Vector3> dragPositionGetter = () =>
		{
			return target.GetDragPosition();
		};

		foreach (var screenScroller in screenScrollers)
		{
			screenScroller.EnableScroller(dragPositionGetter);
		}
	}

	private void DisableScrollers(Draggable target)
	{
		foreach (var screenScroller in screenScrollers)
		{
			screenScroller.DisableScroller();
		}
	}


	private void OnExit()
	{
		SaveGame();
	}

	private void OnApplicationPause(bool pauseState)
	{
		// The game saves when the app goes to the background. Resuming does nothing.
		if (pauseState)
		{
			SaveGame();
		}
	}

	private void OnApplicationQuit()
	{
		SaveGame();
	}

	private void SaveGame()
	{
		if (gameState == GameState.Running && rememberGameState)
		{
			gameSerializer.SaveSceneAsGameData();
		}
	}
}
