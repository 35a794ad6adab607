/*
 * Drives the build shop window, which has three pages selected through shortcut toggles: a
 * buildings list, a planet skins list and a planet landscape editor. Awake wires every button,
 * scroll and global event once; each enable attaches the editable hex grid, refreshes the resource
 * counters and rebuilds the filtered building list. A page switch tells the shared scroll how many
 * items to create and which prefab to use, and the scroll's subscribe callback fills each item by
 * index from the list of the current page. Choices made in confirmation dialogs (crystal
 * decoration purchases, applying or reverting editor changes, closing afterwards) are only
 * recorded in fields and are carried out in the next OnOpen.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DorsaLor.Shop;
using DorsaLor.Info;

namespace FENNOVO
{
    public class GUICanvasBuildShop : GUICanvasFloat
    {
    	/// <summary>
    	/// Skin name treated as the default skin; PlantSkinClick maps it to an empty string before
    	/// checking ownership, and maps an empty name back to it when opening the switch dialog.
    	/// </summary>
    	public const string c_DefSkin = "greenobstacles";

    	/// <summary>
    	/// Wired to OnBtnExit, which shares its close logic with the inherited back button.
    	/// </summary>
    	public CommonButton m_BtnEscape;
        [Header( "Common" )]
    	public ResourceButton m_BtnUnics;
        public ResourceButton m_BtnMagic;
        public ResourceButton m_BtnCrystals;
        public ShortcutMan m_Shortcuts;
        public BuildShopScroll m_ScrollBuildShop;

        [Header( "Landscape" )]
        public ResourceButton m_BtnEnergy;
        /// <summary>
        /// Shows last road distance against the main house maximum, refreshed by the hex editor's
        /// distance callback.
        /// </summary>
        public ResourceButton m_BtnRoad;
        public ResourceButton m_BtnWalls;
        public Text m_Hint;
        public ShortcutMan m_EditorShortcuts;
        public PnlTextureGrid m_PnlTextureGrid;

        public IcoTextButton_New m_BtnRevert;
        public IcoTextButton_New m_BtnCancel;
        public IcoTextButton_New m_BtnApply;

    	/// <summary>
    	/// -1 means no page has been opened yet, which makes OpenAppropriateShortcut fall back to
    	/// m_DefaultPage; afterwards it holds the key of the last toggle switched on.
    	/// </summary>
    	private int m_CurrentPage = -1;
    	private static int m_DefaultPage = PAGE_BUILDINGS;
        /// <summary>
        /// Editor action picked in a confirmation dialog; OnOpen reads it, resets it to None and
        /// then performs it.
        /// </summary>
        private PlanetEditAction m_PEAction;

    	/// <summary>
    	/// Filtered copy of the shop building list rebuilt by GetBuildings; scroll item indexes on
    	/// the buildings page point into it.
    	/// </summary>
    	private List<BuildingsInfo.BuildingInfoCommon> m_Buildings;
        /// <summary>
        /// Filtered in InitSkinData, but reassigned straight from ShopParameters each time the
        /// skins page is switched on.
        /// </summary>
        private List<PlanetSkinInfo> m_PlanetSkins;
        /// <summary>
        /// Name of the last clicked skin, empty for the default skin; read later by the purchase
        /// and switch callbacks.
        /// </summary>
        private string m_Skin;

        /// <summary>
        /// Page indexes double as indexes into m_Shortcuts.m_Shortcuts and as the values compared
        /// with m_Shortcuts.LastKey.
        /// </summary>
        private const int PAGE_BUILDINGS    = 0;
        private const int PAGE_SKINS        = 1;
        private const int PAGE_EDITOR       = 2;

        /// <summary>
        /// Localized texts filled by Localize; they are static, so every instance of this window
        /// shares the last values written.
        /// </summary>
        public static string c_Ok;
        public static string c_Switch;
        public static string c_NoCells;
        public static string c_ApplyChanges;
        public static string c_CancelChanges;
        public static string c_GetShowelHdr;
        public static string c_GetShowelMess;
        public static string c_GetShowelAmount;
        private static string c_BuyDecoration;

        /// <summary>
        /// Grid taken from the building manager on each enable and released on each disable.
        /// </summary>
        private HexGridEditable m_HexEditor;
        /// <summary>
        /// Construction stored when the player accepts the crystal decoration warning; it runs on
        /// the next OnOpen and is cleared on cancel or when the window closes or hides.
        /// </summary>
        UnityAction m_BuyDecoration;

        /// <summary>
        /// Energy price computed in BuyEnergy and handed to the crystal confirmation dialog.
        /// </summary>
        private Price m_TmpPrice;
        /// <summary>
        /// Set when the player closes the editor page with unsaved changes, so OnOpen closes the
        /// window after the chosen save or revert has run.
        /// </summary>
        private bool m_ExitAfterChangesAreSaved;

        private enum PlanetEditAction
        {
            None    = 0,
            Apply   = 1,
            Cancel  = 2
        }

        /// <summary>
        /// m_WType is assigned before base.Awake runs; listeners added here stay for the
        /// component's whole lifetime, while hex editor callbacks are attached per enable in
        /// InitHexEditor.
        /// </summary>
        protected override void Awake()
        {
    		m_WType = WindowType.BuildShop;

    		base.Awake();

    		// All three currency buttons lead to the same shop window.
    		m_BtnUnics.onClick.AddListener( OpenShop );
    		m_BtnMagic.onClick.AddListener( OpenShop );
            m_BtnCrystals.onClick.AddListener( OpenShop );
            m_BtnEnergy.onClick.AddListener( BuyEnergy );
            // m_BtnBack comes from the base class; both it and m_BtnEscape end in
            // HandlePlayerWantsToCloseWindow.
            m_BtnBack.onClick.AddListener( Back );
            m_BtnEscape.onClick.AddListener( OnBtnExit );

            GUIEventManager.m_OnAnyBuildingSelectClbck += AnyBuildingSelect;

            m_Buildings = new List<BuildingsInfo.BuildingInfoCommon>();
            // The scroll reports when it is ready and asks this window to fill each item it
            // creates.
            m_ScrollBuildShop.m_OnInitClbck += BuildShopScrollInit;
    		m_ScrollBuildShop.m_OnSubscribeClbck += BuildShopScrollSubscribe;
            m_PnlTextureGrid.m_GridTextureSelectClbck += GridTextureSelect;
            // Event skins are filtered once here, against the player's owned skins and the events
            // active at this moment.
            InitSkinData();

            // Shortcut init kicks off scroll init; each switch changes the page.
            m_Shortcuts.m_OnInitClbck += OnShortcutsInit;
            m_Shortcuts.m_OnShortcutSwitch += OnShortutsSwitch;

            m_EditorShortcuts.m_OnInitClbck += EditorShortcutInit;
            m_EditorShortcuts.m_OnShortcutSwitch += EditorShortcutSwitch;

            GUIEventManager.m_OnHexGridEditModeChgClbck += EditorStateChange;
            GUIEventManager.m_OnEditStoryChgClbck += EditStoryChange;
            GUIEventManager.m_OnUpdateLandscapeAnswerClbck += UpdateLandscapeAnswer;
            GUIEventManager.m_OnWallCountChgClbck += WallChange;
            m_BtnRevert.m_OnBtnClickClbck += OnRevert;
            m_BtnCancel.m_OnBtnClickClbck += OnCancel;
            m_BtnApply.m_OnBtnClickClbck += OnApply;
        }

        /// <summary>
        /// Walks the list from the end so that removing entry i never shifts entries still to be
        /// visited. A skin stays if it has no event, if the player already owns it, or if its event
        /// exists and is active; otherwise it is removed. Example: [A without event, B with an
        /// inactive event and not owned] ends as [A].
        /// </summary>
        private void InitSkinData()
        {
            m_PlanetSkins = ShopParameters.PlanetSkins;
            for( int i = m_PlanetSkins.Count - 1; i >= 0; i-- )
            {
                if( !m_PlanetSkins[i].HasEvent() )
                {
                    continue;
                }

                if( GUIManager.m_MyGameManager.m_LandLord.PlanetInfo.HasSkin( m_PlanetSkins[i].Name ) )
                {
                    continue;
                }

                DorsaLor.Shop.Events.EventInfo ev = DorsaLor.Shop.Events.EventsManager.GetEvent( m_PlanetSkins[i].EventName );
                if( ev == null || !ev.IsActive() )
                {
                    m_PlanetSkins.Remove( m_PlanetSkins[i] );
                }
            }
        }

        /// <summary>
        /// Drops any building selected in the world before the shop shows, then attaches the hex
        /// editor before the energy and road counters read it.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();

            if( InputControllerBuildings.m_Instance != null )
            {
                InputControllerBuildings.m_Instance.SelectObject( null );
            }

            InitHexEditor();

    		// Counters are set without animation because the window is just appearing.
    		ChangeMagicAmount( false );
    		ChangeCrystalAmount( false );
    		ChangeUnicsAmount( false );

    		EnergyChange();
    		RoadChange();
            WallChange();
    		// The building list is rebuilt on every enable, so buildings built or unlocked since
    		// the last visit are reflected.
    		GetBuildings();
            OpenAppropriateShortcut();
        }

        private void InitHexEditor()
        {
            // The building manager's grid must be a HexGridEditable, since the cast result is
            // dereferenced on the next lines.
            m_HexEditor = GameManager.GetGameManager().m_BuildingManager.m_HexGrid as HexGridEditable;
            m_HexEditor.m_OnEnergyChgClbck += this.EnergyChange;
            m_HexEditor.m_OnDistanceChgClbck += this.RoadChange;
        }

        /// <summary>
        /// Removes exactly the handlers InitHexEditor added, so repeated enables do not stack
        /// subscriptions on the grid.
        /// </summary>
        private void ReleaseHexEditor()
        {
            m_HexEditor.m_OnEnergyChgClbck -= this.EnergyChange;
            m_HexEditor.m_OnDistanceChgClbck -= this.RoadChange;
            m_HexEditor = null;
        }

        /// <summary>
        /// Runs the deferred choices from dialogs: first a pending decoration construction, then
        /// the recorded editor action.
        /// </summary>
        protected override void OnOpen()
        {
            base.OnOpen();

            InvokeAcceptDecorationAndClear();

            // The action is copied and reset before acting on it, so it runs only once.
            PlanetEditAction act = m_PEAction;
            ClearPlanetEditAction();
            switch( act )
            {
                case PlanetEditAction.Cancel:
                    {
                        m_HexEditor.RevertEverything();
                    }
                    break;
                case PlanetEditAction.Apply:
                    {
                        TryApplyPlanetEditorUpdates();
                    }
                    break;
                default:
                    break;
            }

            // Closes the window after any pending editor action has been handled, even when the
            // dialog left the action at None.
            if( m_ExitAfterChangesAreSaved )
            {
                m_ExitAfterChangesAreSaved = false;

                CloseAndOpenPrev();
            }
        }

        private void ClearPlanetEditAction()
        {
            m_PEAction = PlanetEditAction.None;
        }

        /// <summary>
        /// Labels only toggles that are IcoTextToggle_New, using the page constants as indexes into
        /// the shortcut list.
        /// </summary>
        public override void Localize()
        {
            var temp = m_Shortcuts.m_Shortcuts[(int)PAGE_BUILDINGS] as IcoTextToggle_New;
            if( temp != null )
            {
                temp.GiveData( new object[] { LocalizationManager.GetLocalization( "win_bs_bd" ) } );
            }

            temp = m_Shortcuts.m_Shortcuts[(int)PAGE_SKINS] as IcoTextToggle_New;
            if( temp != null )
            {
                temp.GiveData( new object[] { LocalizationManager.GetLocalization( "win_pa_sk" ) } );
            }

            temp = m_Shortcuts.m_Shortcuts[(int)PAGE_EDITOR] as IcoTextToggle_New;
            if( temp != null )
            {
                temp.GiveData( new object[] { LocalizationManager.GetLocalization( "win_bs_ed" ) } );
            }

            c_Ok = LocalizationManager.GetLocalization( "win_ok" );
            c_Switch = LocalizationManager.GetLocalization( "win_swt" );
            c_NoCells = LocalizationManager.GetLocalization( "w_bs_nc" );
            c_BuyDecoration = LocalizationManager.GetLocalization( "b_Decoration_Warning" );
            c_ApplyChanges = LocalizationManager.GetLocalization( "w_ple_spec" );
            c_CancelChanges = LocalizationManager.GetLocalization( "w_ple_cnlc" );
            c_GetShowelHdr = LocalizationManager.GetLocalization( "w_ple_ShowelsGet_h" );
            c_GetShowelMess = LocalizationManager.GetLocalization( "w_ple_ShowelsGet_d" );
            c_GetShowelAmount = LocalizationManager.GetLocalization( "w_ple_ShowelsGet_a" );
        }

        //------------------- UI Objects -------------------//
        private void OpenAppropriateShortcut()
        {
            // Called from OnEnable, BuildShopScrollInit and OnShortcutsInit; it does nothing until
            // both the shortcuts and the scroll are initialized, so whichever of them finishes
            // last opens the page. The building tutorial or a first visit uses the default page;
            // otherwise the last page is reopened, e.g. m_CurrentPage 2 reopens the editor.
            if( m_Shortcuts.isInitialized() && m_ScrollBuildShop.isInitialized() )
            {
                if( m_Tutorial.TType == GUITut.Tut.Building || m_CurrentPage == -1 )
                {
                    m_Shortcuts.OpenShortcut( m_DefaultPage );
                }
                else
                {
                    m_Shortcuts.OpenShortcut( m_CurrentPage );
                }
            }
        }

        private bool isPlanetEditor()
        {
            return m_CurrentPage == PAGE_EDITOR;
        }

        //------------------- Scroll Functions -------------------//
        private void BuildShopScrollInit()
        {
            OpenAppropriateShortcut();
        }

        /// <summary>
        /// Called by the scroll for each item it creates, with the item object and its index; the
        /// content kind follows the active toggle. Indexes outside the current list are ignored,
        /// and the editor page has no items to fill.
        /// </summary>
        private void BuildShopScrollSubscribe( GameObject obj, int index )
        {
            switch( m_Shortcuts.LastKey )
            {
                case PAGE_BUILDINGS:
                    {
                        if( index < 0 || index >= m_Buildings.Count )
                        {
                            return;
                        }

                        ShopButton btn = obj.GetComponent<ShopButton>();
                        btn.m_OnBtnClickClbck += ShopButtonClick;

                        BuildingsInfo.BuildingInfoCommon info = m_Buildings[index];
                        btn.GiveData( new object[] { info } );
                    }
                    break;
                case PAGE_SKINS:
                    {
                        if( index < 0 || index >= m_PlanetSkins.Count )
                        {
                            return;
                        }

                        PlanetSkinButton btn = obj.GetComponent<PlanetSkinButton>();
                        btn.m_OnBtnClickClbck += PlantSkinClick;

                        PlanetSkinInfo info = m_PlanetSkins[index];
                        btn.GiveData( new object[] { info } );
                    }
                    break;
                case PAGE_EDITOR:
                    {

                    }
                    break;
            }
        }

        //------------------- Input Events -------------------//
        private void ShopButtonClick( ComplexButton cbtn )
        {
            // Ignores buttons marked not available. The construction is built as a delegate so it
            // can run at once or be deferred until the decoration warning is accepted.
            ShopButton sbtn = cbtn as ShopButton;
            if( sbtn.NotAvailable )
            {
                return;
            }

            UnityAction action = delegate
            {
                // A returned cell of 0 means no free cell was found, which shows the no-cells
                // message instead of building.
                int cell = GameManager.GetGameManager().m_BuildingManager.GetClosestAvailableCellForBuilding( sbtn.m_BType );
                if( cell != 0 )
                {
                    Vector3 pos = GameManager.GetGameManager().m_BuildingManager.GetPosition( cell );

                    var info = sbtn.GetInfo();
                    if( info == null )
                    {
                        return;
                    }

                    // On success a message is pushed and the construction UI takes over for the
                    // new building.
                    BuildingBase building = GUIManager.m_MyGameManager.m_BuildingManager.ConstructBuilding( info, pos );
                    if( building != null )
                    {
                        GUIManager.m_Instance.MessageStack.Push( this, LocalizationManager.GetLocalization( "win_bs_plg" ) );
                        GUIManager.m_Instance.BuildingConstructionInint( building );
                    }
                }
                else
                {
                    GUIEventManager.OnMessageShow( c_NoCells, GUICanvasMessage.Kind.Normal );
                }
            };

            // Crystal-priced buildings need confirmation; accepting only stores the construction,
            // which InvokeAcceptDecorationAndClear runs from OnOpen, and cancelling drops it.
            if ( sbtn.m_PriceType == PriceType.Crystals )
            {
                UnityAction accept = delegate
                {
                    m_BuyDecoration = action;
                };
                UnityAction cancel = delegate
                {
                    ClearAcceptConstruction();
                };
                GUIManager.m_Instance.OpenAskBuyDecoration( accept, cancel, LocalizationManager.c_Warn, c_BuyDecoration, LocalizationManager.c_Yes, LocalizationManager.c_No );
            }
            else
            {
                if( action != null )
                {
                    action();
                }
            }
        }

        /// <summary>
        /// Runs a stored construction at most once and always clears it afterwards.
        /// </summary>
        private void InvokeAcceptDecorationAndClear()
        {
            if( m_BuyDecoration != null )
            {
                m_BuyDecoration();
            }
            ClearAcceptConstruction();
        }

        private void ClearAcceptConstruction()
        {
            m_BuyDecoration = null;
        }

        /// <summary>
        /// Three outcomes: an unowned skin opens a crystal purchase dialog with the skin's price;
        /// an owned skin that differs from the current one opens a switch dialog; the current skin
        /// does nothing. Example: clicking "greenobstacles" sets m_Skin to empty, and if the
        /// current skin is some other name the switch dialog receives "greenobstacles" while
        /// OnSkinSwitch later switches to the empty name.
        /// </summary>
        private void PlantSkinClick( ComplexButton btn )
        {
            PlanetSkinButton skinBtn = btn as PlanetSkinButton;

            m_Skin = skinBtn.PlanetSkinInfo.Name;
            if( m_Skin.Equals(c_DefSkin) )
            {
                m_Skin = string.Empty;
            }

            PlayerInfo player = GUIManager.m_MyGameManager.m_LandLord;
            if( player.PlanetInfo != null )
            {
                if( !player.PlanetInfo.HasSkin( m_Skin ) )
                {
                    GUIManager.m_Instance.OpenBuyPlanetSkinForCrystals( m_Skin, skinBtn.PlanetSkinInfo.Price.m_Value, PurchaseApproved );
                }
                else
                {
                    if( player.PlanetInfo.CurrentSkin != null && !player.PlanetInfo.CurrentSkin.Equals( m_Skin ) )
                    {
                        GUIManager.m_Instance.OpenSwitchPlanetSkin( m_Skin.Length > 0 ? m_Skin : GUICanvasBuildShop.c_DefSkin, OnSkinSwitch );
                    }
                }
            }
        }

        /// <summary>
        /// BuyPlanetSkin reports an immediate error code; on an error its localized text is shown,
        /// otherwise a wait indicator stays on until OnSkinBought is called.
        /// </summary>
        private void PurchaseApproved()
        {
            InstanceErrors err = GUIManager.m_MyGameManager.m_BuildingManager.BuyPlanetSkin( m_Skin, OnSkinBought );
            if( err != InstanceErrors.NONE )
            {
                GUIEventManager.OnMessageShow( LocalizationManager.GetErrorLocalization( err ), GUICanvasMessage.Kind.Normal );
            }
            else
            {
                GUIManager.m_Instance.SwitchWait( true );
            }
        }

        /// <summary>
        /// Turns the wait indicator off whatever the request outcome.
        /// </summary>
        private void OnSkinBought( BaseRequest request )
        {
            GUIManager.m_Instance.SwitchWait( false );
        }

        /// <summary>
        /// Uses m_Skin from the last click, so the default skin is passed as an empty name.
        /// </summary>
        private void OnSkinSwitch()
        {
            GUIManager.m_MyGameManager.SwitchPlanetSkin( m_Skin );
        }

        //------------------- Shortcut Actions -------------------//
        private void OnShortcutsInit()
        {
    		m_ScrollBuildShop.TryInit( this );

            OpenAppropriateShortcut();
        }

    	/// <summary>
    	/// Off events are ignored, since switching one toggle on also turns the previous one off.
    	/// </summary>
    	private void OnShortutsSwitch( bool on )
        {
            if( !on )
            {
                return;
            }

            m_CurrentPage = m_Shortcuts.LastKey;
            // The skins page reloads its list from ShopParameters before the scroll is set up.
            if( m_CurrentPage == PAGE_SKINS )
            {
                m_PlanetSkins = ShopParameters.PlanetSkins;
                SetupLoadedShortcutContent();
            }
            else
            {
                SetupLoadedShortcutContent();
            }
        }

        /// <summary>
        /// Buildings and skins pages size the scroll from their list (0 when null) and call
        /// AskToSaveAllChanges, which closes the editor UI and asks about unsaved edits. The editor
        /// page empties the scroll and shows the editor. The tutorial is guided after every page
        /// change.
        /// </summary>
        private void SetupLoadedShortcutContent()
        {
            switch( m_CurrentPage )
            {
                case PAGE_BUILDINGS:
                    {
                        int count = m_Buildings == null ? 0 : m_Buildings.Count;
                        m_ScrollBuildShop.Setup( count, PrfUIUnsortBuffered.BtnShop_Big );
                        AskToSaveAllChanges();
                    }
                    break;
                case PAGE_SKINS:
                    {
                        int count = m_PlanetSkins == null ? 0 : m_PlanetSkins.Count;
                        m_ScrollBuildShop.Setup( count, PrfUIUnsortBuffered.BtnPlanetSkin );
                        AskToSaveAllChanges();
                    }
                    break;
                case PAGE_EDITOR:
                    {
                        int count = 0;
                        m_ScrollBuildShop.Setup( count, PrfUIUnsortBuffered.BtnPlanetSkin );
                        ShowEditor( true );
                    }
                    break;
            }

            GuideTutorial();
        }

        //------------------- Planet Editor -------------------//
        private void ShowEditor( bool show )
        {
            ShowEditorResources( show );
            ShowEditorInstruments( show );
            if( show )
            {
                AssignHintForEditMode( m_HexEditor.m_EditMode );
            }
            else
            {
                m_Hint.gameObject.SetActive( false );
            }
        }

        /// <summary>
        /// Editor counters and currency buttons swap places, so only one group is visible at a
        /// time.
        /// </summary>
        private void ShowEditorResources( bool show )
        {
            m_BtnEnergy.Hide( !show );
            m_BtnRoad.Hide( !show );
            m_BtnWalls.Hide( !show );

            m_BtnUnics.Hide( show );
            m_BtnMagic.Hide( show );
            m_BtnCrystals.Hide( show );
        }

        /// <summary>
        /// Hiding affects only the bar; showing also unhides every editor toggle.
        /// </summary>
        private void ShowEditorInstruments( bool show )
        {
            m_EditorShortcuts.Hide( !show );

            if( show )
            {
                for( int i = 0 ; i < m_EditorShortcuts.m_Shortcuts.Count; i++ )
                {
                    m_EditorShortcuts.m_Shortcuts[i].Hide( false );
                }
            }
        }

        private void ShowEditorOptions( bool show )
        {
            m_BtnRevert.Hide( !show );
            m_BtnCancel.Hide( !show );
            m_BtnApply.Hide( !show );
        }

        /// <summary>
        /// Each editor toggle is initialized with no data.
        /// </summary>
        private void EditorShortcutInit()
        {
            for ( int i = 0; i < m_EditorShortcuts.m_Shortcuts.Count; i++ )
            {
                m_EditorShortcuts.m_Shortcuts[i].GiveData( null );
            }
        }

        /// <summary>
        /// Maps a toggle index to an edit mode value by adding 1 and skipping the value 6: index 0
        /// gives 1, 4 gives 5, 5 gives 7, 6 gives 8. Toggle order must match this mapping.
        /// </summary>
        private static int ConvertToggleInEditMode( int index )
        {
            int mode = index + 1;
            int texture = 6;

            if( mode < texture )
            {
                return mode;
            }
            else
            {
                return mode + 1;
            }
        }

        /// <summary>
        /// Only the toggle being switched on changes the grid's mode; the mapped integer is cast
        /// directly to the enum.
        /// </summary>
        private void EditorShortcutSwitch( bool on )
        {
            if( on )
            {
                int index = ConvertToggleInEditMode( m_EditorShortcuts.LastKey );
                HexGridEditable.EditMode mode = (HexGridEditable.EditMode) index;
                m_HexEditor.ChangeMode( mode );
            }
        }

        /// <summary>
        /// Called by the global event when the grid changes mode. For None and Texture no editor
        /// toggle stays selected; the texture panel and the hint are then updated for the new mode.
        /// </summary>
        private void EditorStateChange( HexGridEditable.EditMode mode )
        {
            switch( mode )
            {
                case HexGridEditable.EditMode.None:
                    {
                        m_EditorShortcuts.UnShortcut();
                    }
                    break;
                case HexGridEditable.EditMode.Texture:
                    {
                        m_EditorShortcuts.UnShortcut();
                    }
                    break;
                default:
                    break;
            }

            ShowTextureSelection( mode );
            AssignHintForEditMode( mode );
        }

        /// <summary>
        /// Apply, cancel and revert buttons are visible only while the editor reports unsaved
        /// changes.
        /// </summary>
        private void EditStoryChange()
        {
            bool noChanges = m_HexEditor.AreThereAnyChanges();
            ShowControlChanges( noChanges );
        }

        private void ShowControlChanges( bool show )
        {
            m_BtnApply.Hide( !show );
            m_BtnCancel.Hide( !show );
            m_BtnRevert.Hide( !show );
        }

        /// <summary>
        /// Only a successful landscape update shows the saved message; failures show nothing here.
        /// </summary>
        private void UpdateLandscapeAnswer( RequestStatus status )
        {
            if ( status == RequestStatus.Success )
            {
                GUIEventManager.OnMessageShow( LocalizationManager.c_Save, GUICanvasMessage.Kind.Normal );
            }
        }

        /// <summary>
        /// The hint is hidden while the texture panel is open and otherwise shows the localized
        /// text for the mode.
        /// </summary>
        private void AssignHintForEditMode( HexGridEditable.EditMode mode )
        {
            if( mode == HexGridEditable.EditMode.TextureSelection )
            {
                m_Hint.gameObject.SetActive( false );
            }
            else
            {
                m_Hint.gameObject.SetActive( true );
                m_Hint.text = LocalizationManager.GetEditModeLocalization( mode );
            }
        }

        /// <summary>
        /// The texture panel is visible only in TextureSelection mode.
        /// </summary>
        private void ShowTextureSelection( HexGridEditable.EditMode mode )
        {
            bool show = mode == HexGridEditable.EditMode.TextureSelection;
            m_PnlTextureGrid.Hide( !show, false );
        }

        /// <summary>
        /// Asks for confirmation only when there are changes; accepting records Cancel, and OnOpen
        /// then reverts everything, while declining does nothing.
        /// </summary>
        private void OnCancel( ComplexButton cbtn )
        {
            GUIManager.m_Instance.ButtonClick( delegate( bool allow )
            {
                if( allow && m_HexEditor.AreThereAnyChanges() )
                {
                    UnityAction accept = delegate
                    {
                        m_PEAction = PlanetEditAction.Cancel;
                    };
                    GUIManager.m_Instance.OpenApplyPlanetEditorChanges( accept, null, LocalizationManager.c_Warn, c_CancelChanges, LocalizationManager.c_Yes, LocalizationManager.c_No );
                }
            }, false );
        }

        /// <summary>
        /// Undoes one editor operation per click, without confirmation.
        /// </summary>
        private void OnRevert( ComplexButton cbtn )
        {
            GUIManager.m_Instance.ButtonClick( delegate( bool allow )
            {
                if( allow )
                {
                    m_HexEditor.UndoOperation();
                }
            }, false );
        }

        /// <summary>
        /// Applies immediately without a confirmation dialog.
        /// </summary>
        private void OnApply( ComplexButton cbtn )
        {
            GUIManager.m_Instance.ButtonClick( delegate( bool allow )
            {
                if( allow )
                {
                    TryApplyPlanetEditorUpdates();
                }
            }, false );
        }

        /// <summary>
        /// Errors from applying are shown at once; success is reported later through
        /// UpdateLandscapeAnswer.
        /// </summary>
        private void TryApplyPlanetEditorUpdates()
        {
            InstanceErrors err = m_HexEditor.ApplyUpdatesToTheOriginal();
            if( err != InstanceErrors.NONE )
            {
                GUIEventManager.OnMessageShow( LocalizationManager.GetErrorLocalization( err ), GUICanvasMessage.Kind.Normal );
                return;
            }
        }

        /// <summary>
        /// Leaves edit mode and hides the editor UI first, then, if there are changes, asks whether
        /// to keep them: yes records Apply and no records Cancel, both performed in OnOpen.
        /// </summary>
        private void AskToSaveAllChanges()
        {
            CollapsePlanetEditMode();

            if( m_HexEditor.AreThereAnyChanges() )
            {
                UnityAction accept = delegate
                {
                    m_PEAction = PlanetEditAction.Apply;
                };

                UnityAction cancel = delegate
                {
                    m_PEAction = PlanetEditAction.Cancel;
                };
                GUIManager.m_Instance.OpenApplyPlanetEditorChanges( accept, cancel, LocalizationManager.c_Warn, c_ApplyChanges, LocalizationManager.c_Yes, LocalizationManager.c_No );
            }
        }

        //------------------- Planet Editor. Texture -------------------//
        private void GridTextureSelect( HexGridSphere.GridType gtype )
        {
            m_PnlTextureGrid.Hide( true, false );
            m_HexEditor.ChangeActiveTexture( gtype );
        }

        //------------------- Resources control -------------------//
    	private void ChangeMagicAmount( bool animate )
        {
    		int mana = GUIManager.m_MyGameManager.m_LandLord != null ? GUIManager.m_MyGameManager.m_LandLord.Magic : 0;
    		int magMax = GUIManager.m_MyGameManager.m_LandLord != null ? GUIManager.m_MyGameManager.m_LandLord.MagicMax : 1;

    		m_BtnMagic.SetAmount( mana, magMax, animate );
        }

    	/// <summary>
    	/// Crystals and unics have no maximum, so 1 is passed in its place.
    	/// </summary>
    	private void ChangeCrystalAmount( bool animate )
        {
    		int crystals = GUIManager.m_MyGameManager.m_LandLord != null ? GUIManager.m_MyGameManager.m_LandLord.Crystals : 0;

    		m_BtnCrystals.SetAmount( crystals, 1, animate );
        }

    	private void ChangeUnicsAmount( bool animate )
        {
    		int unics = GUIManager.m_MyGameManager.m_LandLord != null ? GUIManager.m_MyGameManager.m_LandLord.Unics : 0;

    		m_BtnUnics.SetAmount( unics, 1, animate );
        }

        /// <summary>
        /// Also fires from the grid's energy callback, so it returns while the window is hidden;
        /// the maximum comes from the player and the current value from the editor, or 0 without
        /// one.
        /// </summary>
        private void EnergyChange()
        {
            if( Hidden )
            {
                return;
            }

            int max = GUIManager.m_MyGameManager.m_LandLord != null ? GUIManager.m_MyGameManager.m_LandLord.EditorEnergyMax : 0;
            int curr = m_HexEditor != null ? m_HexEditor.EnergyCount : 0;

            m_BtnEnergy.SetAmount( curr, max, false );
        }

        /// <summary>
        /// Without an editor both values stay 0; otherwise the main house sets the maximum
        /// distance.
        /// </summary>
        private void RoadChange()
        {
            if( Hidden )
            {
                return;
            }

            int max = 0;
            int last = 0;
            if( m_HexEditor != null )
            {
                max = GUIManager.m_MyGameManager.m_BuildingManager.m_MainHouse.m_MaxDistance;
                last = m_HexEditor.GetLastDistance();
            }

            m_BtnRoad.SetAmount( last, max, false );
        }

        /// <summary>
        /// Reads the wall count and the main house limit directly from the building manager, so it
        /// needs no editor.
        /// </summary>
        private void WallChange()
        {
            if( Hidden )
            {
                return;
            }

            int max = GUIManager.m_MyGameManager.m_BuildingManager.m_MainHouse.m_MaxWalls;
            int curr = GUIManager.m_MyGameManager.m_BuildingManager.GetWallsCount();

            m_BtnWalls.SetAmount( curr, max, false );
        }

        //-------------------------Open Buttons---------------------------//
        private void OpenShop()
        {
            GUIManager.m_Instance.ButtonClick( delegate( bool allow )
            {
                if( allow )
                {
                    HideAndOpen( WindowType.Shop );
                }
            }, true );
        }

        //------------------ Buy Energy -------------------//
        private void BuyEnergy()
        {
            GUIManager.m_Instance.ButtonClick( delegate( bool allow )
            {
                if ( allow )
                {
                    CommonParameters.PlanetEditor parameters = CommonParameters.GetPlanetEditorInfo();

                    int invasionShovelAmount = parameters.GetShowelForInvasion();
                    int loginShovelAmount = parameters.GetShowelForLogin();
                    int arenaShovelAmount = parameters.GetShowelForArena();

                    int shovelAmount = GUIManager.m_MyGameManager.m_BuildingManager.GetEditorEnergyForPurchase();

                    m_TmpPrice = parameters.GetPriceForEnergy( shovelAmount );

                    string mess = string.Format( c_GetShowelMess, invasionShovelAmount, arenaShovelAmount, loginShovelAmount );

                    string shovelSting = string.Format( c_GetShowelAmount, shovelAmount );
                    mess = StringBuffer.GetConcatString( mess, "\n\n", shovelSting );

                    // The accept delegate takes no amount; the building manager decides what is
                    // bought.
                    UnityAction accept = delegate
                    {
                        GUIManager.m_MyGameManager.m_BuildingManager.BuyEnergy();
                    };
                    GUIManager.m_Instance.OpenUseCrystalsForAnything( m_TmpPrice, accept, c_GetShowelHdr, mess );
                }
            }, true );
        }

        //--------------- Buildings ----------------//
        private void GetBuildings()
        {
            if( BuildingsInfo.m_ShopListBuildings == null )
            {
                return;
            }

            BuildingManager buildManager = GUIManager.m_MyGameManager.m_BuildingManager;
            
    		m_Buildings.Clear();

    		for( int i = BuildingsInfo.m_ShopListBuildings.Count - 1; i >= 0; i-- )
    		{
    			if( !buildManager.AllowAddAchievementBuilding( BuildingsInfo.m_ShopListBuildings[i] ) )
    			{
    				continue;
    			}

                if( !buildManager.AllowAddEventBuilding( BuildingsInfo.m_ShopListBuildings[i] ) )
    			{
                    continue;
                }

                if( BuildingManager.isSingleHouse( BuildingsInfo.m_ShopListBuildings[i].m_Type ) )
                {
                    BuildingBase building = buildManager.GetBuilding( BuildingsInfo.m_ShopListBuildings[i].m_Type );
                    if( building == null )
                    {
                        m_Buildings.Insert( 0, BuildingsInfo.m_ShopListBuildings[i] );
                    }
                }
                else
                {
                    m_Buildings.Insert( 0, BuildingsInfo.m_ShopListBuildings[i] );
                }
    		}

    		buildManager.UpdateBuildingsInfo();
    	}

        //-------------------------Reaction---------------------------//
        private void AnyBuildingSelect()
        {
            if( Hidden )
            {
                return;
            }

            GUIManager.m_Instance.ButtonClick( delegate( bool allow )
            {
                if( allow && m_CurrentPage != 2 )
                {
                    CloseAndOpenPrev();
                }
            }, false );
        }

        //------------------- Tutorial -------------------//
        protected override void GuideTutorial()
        {
            base.GuideTutorial();

            if( !m_ScrollBuildShop.isInitialized() || !m_Shortcuts.isInitialized() )
            {
                return;
            }

            switch( m_Tutorial.TType )
            {
                case GUITut.Tut.Building:
                    {
                        m_Tutorial.m_TutUIBlocker.AddElement( this, m_BtnMagic );
                        m_Tutorial.m_TutUIBlocker.AddElement( this, m_BtnCrystals );
                        m_Tutorial.m_TutUIBlocker.AddElement( this, m_BtnUnics );
                        m_Tutorial.m_TutUIBlocker.AddElement( this, m_Shortcuts );

                        List<GameObject> storeBuild = m_ScrollBuildShop.GetElements();

                        if( storeBuild != null )
                        {
                            ShopButton sBtn = null;
                            for( int i = 0; i < storeBuild.Count; i++ )
                            {
                                sBtn = storeBuild[i].GetComponent<ShopButton>();

                                if( sBtn != null && sBtn.m_BType == m_Tutorial.m_BuildingType )
                                {
                                    m_Tutorial.m_Arrow.StartAnimation( GetCanParentScale(), sBtn.m_RTransform, GUIArrow.AnimationType.Down );
                                }
                                else
                                {
                                    m_Tutorial.m_TutUIBlocker.AddElement( this, sBtn );
                                }
                            }
                        }
                    }
                    break;
                default:
                    {

                    }
                    break;
            }
        }

        /// <summary>
        /// Before closing or hiding, the pending decoration is dropped, the toggle is deselected,
        /// edit mode is left and scroll items are cleared, so the next open starts from a fresh
        /// page switch.
        /// </summary>
        protected override void OnBeforeAnyCloseOrHide()
        {
            base.OnBeforeAnyCloseOrHide();

            ClearAcceptConstruction();
            m_Shortcuts.UnShortcut();
            CollapsePlanetEditMode();
            m_ScrollBuildShop.ClearElements();
        }

        /// <summary>
        /// The grid may already be released, hence the null check; the editor UI and change buttons
        /// are hidden either way.
        /// </summary>
        private void CollapsePlanetEditMode()
        {
            if( m_HexEditor != null )
            {
                m_HexEditor.ChangeMode( HexGridEditable.EditMode.None );
            }
            ShowControlChanges( false );
            ShowEditor( false );
        }

        //-------------------------------------------------------------------//
        protected override void Back()
        {
            GUIManager.m_Instance.ButtonClick( delegate( bool allow )
            {
                if( allow )
                {
                    HandlePlayerWantsToCloseWindow();
                }
            }, false );
        }

        protected override void OnBtnExit()
        {
            GUIManager.m_Instance.ButtonClick( delegate( bool allow )
            {
                if( allow )
                {
                    HandlePlayerWantsToCloseWindow();
                }
            }, false );
        }

        /// <summary>
        /// On the editor page with unsaved changes, closing is deferred: the exit flag is set and
        /// the save question is asked, and OnOpen closes after the answer is applied. Otherwise the
        /// window closes and the previous one opens.
        /// </summary>
        private void HandlePlayerWantsToCloseWindow()
        {
            if ( isPlanetEditor() && m_HexEditor.AreThereAnyChanges() )
            {
                m_ExitAfterChangesAreSaved = true;
                AskToSaveAllChanges();
            }
            else
            {
                CloseAndOpenPrev();
            }
        }

        /// <summary>
        /// Releases this window's tutorial blockers, drops any pending editor action and exit
        /// request, and detaches from the hex grid.
        /// </summary>
        protected override void OnDisable()
        {
    		m_Tutorial.m_TutUIBlocker.ReleaseAllElements( this );
            ClearPlanetEditAction();
            ReleaseHexEditor();
            m_ExitAfterChangesAreSaved = false;
        }
    }
}
