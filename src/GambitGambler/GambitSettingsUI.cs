/*
 * Builds and runs an in-game settings overlay whose three tabbed pages edit the rules held by
 * GambitSession. UpdateTick is the per-frame entry point: it builds the hierarchy lazily under the
 * menu holder or HUD, toggles the panel on the configured key or Escape, keeps the game's menu
 * state open while shown, and animates the fade and slide. Each control gets a small MonoBehaviour
 * that polls the menu cursor through Hover every frame. Controls read values through getter
 * delegates and write through GambitSession.Instance.Change. Static state ties them together:
 * isMenuOpen gates every handler, and KeybindHandler.IsRebinding stops the menu key and Escape
 * while a key is being captured. Cleanup destroys the panel and clears the references, so the next
 * UpdateTick rebuilds it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using HarmonyLib;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = System.Random;
namespace GambitGambler;
public static class GambitSettingsUI
{
/// <summary>
/// Root of the whole overlay. While it is null or destroyed, UpdateTick calls CreateSettingsMenu
/// again.
/// </summary>
private static GameObject SettingsPanel;
private static GameObject WindowContainer;
/// <summary>
/// A MenuPage added to the root only so OtherMenuOpen can tell this panel's page apart from a real
/// game menu page.
/// </summary>
private static MenuPage SettingsMenuPage;
private static CanvasGroup SettingsCanvasGroup;
private static TextMeshProUGUI FooterHintText;
private static TextMeshProUGUI statusText;
private static TextMeshProUGUI gambitCountText;
/// <summary>
/// Font taken from an existing HUD text at build time. If that text is not found, the previous
/// value is kept, and text falls back to the TextMeshPro default when none was ever found.
/// </summary>
private static TMP_FontAsset nativeFont;
private static readonly Color repoBlueActive = new Color(0.067f, 0.298f, 0.725f, 1f);
private static readonly Color repoBlueBorder = new Color(0f, 0.5f, 1f);
private static readonly Color repoOrange = new Color(1f, 0.46f, 0f);
private static readonly Color repoYellow = new Color(1f, 0.8f, 0f);
private static readonly Color repoHover = new Color(0f, 0.5f, 1f, 0.3f);
/// <summary>
/// Parallel to tabs by index: 0 encounters, 1 rewards, 2 penalties. selectedPage indexes both
/// lists.
/// </summary>
private static readonly List<GameObject> pages = new();
private static readonly List<TextMeshProUGUI> tabs = new();
private static RectTransform scrollViewport;
private static ScrollRect scrollRect;
private static Scrollbar scrollBar;
/// <summary>
/// Normalized scroll goal in 0..1, where 1 is the top of the content. ScrollInput eases the real
/// ScrollRect position toward it each frame.
/// </summary>
private static float scrollTarget = 1f;
/// <summary>
/// Fade progress from 0 to 1. The panel stays active while it is above 0, so closing fades out
/// instead of vanishing.
/// </summary>
private static float introLerp;
private static int selectedPage;
public static bool isMenuOpen;
/// <summary>
/// Frame-rate independent smoothing factor on unscaled time, so animations run even when time scale
/// is zero. Example: speed 18 at 60 fps gives 1 - e^-0.3 ≈ 0.26, so each frame covers about a
/// quarter of the remaining gap.
/// </summary>
private static float MotionBlend(float speed = 18f) => 1f - Mathf.Exp(-speed * Time.unscaledDeltaTime);
/// <summary>
/// Reflection handles to non-public fields of the game's menu and player classes. OtherMenuOpen
/// reads them and UpdateTick writes the input timer each frame.
/// </summary>
private static readonly FieldInfo currentPage = AccessTools.Field(typeof(MenuManager), "currentMenuPage");
private static readonly FieldInfo menuState = AccessTools.Field(typeof(MenuManager), "currentMenuState");
private static readonly FieldInfo pageState = AccessTools.Field(typeof(MenuPage), "currentPageState");
private static readonly FieldInfo inputDisableTimerField = AccessTools.Field(typeof(PlayerController), "InputDisableTimer");
/// <summary>
/// Converts a key to a display label. Alpha5 becomes "5", Keypad7 becomes "Numpad 7", Return
/// becomes "Enter" and Escape becomes "Esc". Any other name gets a space before each inner capital,
/// so LeftShift becomes "Left Shift", while F6 stays "F6".
/// </summary>
public static string KeyName(KeyCode key)
{
string name = key.ToString();
return name.StartsWith("Alpha") ? name.Substring(5) : name.StartsWith("Keypad") ? "Numpad " + name.Substring(6) : key == KeyCode.Return ? "Enter" : key == KeyCode.Escape ? "Esc" : Regex.Replace(name, "(\\B[A-Z])", " $1");
}
/// <summary>
/// Reports whether some other menu is showing, so this panel can refuse to open or close itself.
/// </summary>
private static bool OtherMenuOpen()
{
// A scene object with this exact name counts as another settings window being open.
if (GameObject.Find("ValuableTracker_SettingsRoot")) return true;
// While this panel is closed, an Open manager state can only come from another menu. While it is
// open, UpdateTick forces that state itself, so the check falls through to the current page
// instead.
if (!isMenuOpen && MenuManager.instance && menuState != null) return (MenuManager.MenuState)menuState.GetValue(MenuManager.instance) == MenuManager.MenuState.Open;
MenuPage page = MenuManager.instance && currentPage != null ? currentPage.GetValue(MenuManager.instance) as MenuPage : null;
// No page, this panel's own page, or a page in an inactive object means nothing else is showing.
if (!page || page == SettingsMenuPage || !page.gameObject.activeInHierarchy) return false;
MenuPage.PageState state = (MenuPage.PageState)pageState.GetValue(page);
return state != MenuPage.PageState.Inactive && state != MenuPage.PageState.Closed;
}
/// <summary>
/// Closes the panel, destroys its hierarchy and clears every reference, so the next UpdateTick
/// builds a fresh one.
/// </summary>
public static void Cleanup()
{
// Close runs first, so the game menu state is restored before the objects go away.
Close();
if (SettingsPanel) Object.Destroy(SettingsPanel);
SettingsPanel = WindowContainer = null;
SettingsMenuPage = null;
SettingsCanvasGroup = null;
FooterHintText = statusText = gambitCountText = null;
scrollViewport = null;
scrollRect = null;
scrollBar = null;
pages.Clear();
tabs.Clear();
introLerp = 0f;
// The keybind rows are being destroyed, so their shared capture flag must not stay set.
KeybindHandler.IsRebinding = false;
}
/// <summary>
/// Touches the game menu only if this panel was open. It leaves the state Open when another menu is
/// showing, so that menu is not closed underneath.
/// </summary>
private static void Close()
{
if (isMenuOpen && MenuManager.instance)
{
MenuManager.instance.MenuEffectPopUpClose();
if (!OtherMenuOpen()) MenuManager.instance.StateSet(MenuManager.MenuState.Closed);
}
isMenuOpen = false;
}
/// <summary>
/// Per-frame driver. Steps run in this order: build, yield to other menus, handle the toggle key,
/// handle Escape, hold the game in menu mode, then animate and refresh the text.
/// </summary>
public static void UpdateTick()
{
if (!SettingsPanel) CreateSettingsMenu();
// Neither MenuHolder nor "Game Hud" exists yet, so the build is retried next tick.
if (!SettingsPanel) return;
bool otherMenu = OtherMenuOpen();
// Another menu took over, so this panel steps aside.
if (isMenuOpen && otherMenu) Close();
// The toggle key is ignored while a key is being captured, so pressing it as the new binding does
// not also toggle the panel.
if (!KeybindHandler.IsRebinding && Input.GetKeyDown(GambitConfig.MenuKeybind.Value))
{
if (isMenuOpen) Close();
else if (!otherMenu)
{
// When the panel is fully hidden, the window starts 50 units up so it slides down into place. When
// reopened mid-fade, it continues from where it is.
if (!SettingsPanel.activeSelf) WindowContainer.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 50f);
isMenuOpen = true;
// Moves the panel last among its siblings so it draws above them.
SettingsPanel.transform.SetAsLastSibling();
if (MenuManager.instance) MenuManager.instance.MenuEffectPopUpOpen();
}
}
// KeybindHandler treats Escape as invalid while capturing, so here Escape only closes when no
// capture is in progress.
if (isMenuOpen && !KeybindHandler.IsRebinding && Input.GetKeyDown(KeyCode.Escape)) Close();
if (isMenuOpen)
{
// These steps are repeated every frame while open. The cursor unlock and input-disable timer each
// last 0.1 s, so they lapse on their own shortly after the panel closes.
if (MenuManager.instance) MenuManager.instance.StateSet(MenuManager.MenuState.Open);
if (CursorManager.instance) CursorManager.instance.Unlock(0.1f);
if (PlayerController.instance && inputDisableTimerField != null) inputDisableTimerField.SetValue(PlayerController.instance, 0.1f);
SemiFunc.UIHideAim();
SemiFunc.UIHideInventory();
SemiFunc.UIHideHaul();
SemiFunc.UIHideHealth();
SemiFunc.UIHideEnergy();
SemiFunc.CameraOverrideStopAim();
}
// Moves at 5 units per second, so a full fade in or out takes 0.2 s.
introLerp = Mathf.MoveTowards(introLerp, isMenuOpen ? 1f : 0f, Time.unscaledDeltaTime * 5f);
RectTransform rect = WindowContainer.GetComponent<RectTransform>();
Vector2 target = isMenuOpen ? Vector2.zero : new Vector2(0f, -50f);
rect.anchoredPosition = Vector2.Lerp(rect.anchoredPosition, target, MotionBlend());
SettingsCanvasGroup.alpha = Mathf.SmoothStep(0f, 1f, introLerp);
SettingsPanel.SetActive(isMenuOpen || introLerp > 0f);
UpdateFooterText();
statusText.text = GambitSession.Instance.Status;
// The status fades to orange only when the session is ready and editing is not allowed. Otherwise
// it is gray.
statusText.color = Color.Lerp(statusText.color, GambitSession.CanEdit || !GambitSession.Instance.Ready ? Color.gray : repoOrange, MotionBlend());
// The encounter status is appended only on the encounters page.
if (selectedPage == 0 && !string.IsNullOrEmpty(GambitEncounters.Status)) statusText.text += "  |  " + GambitEncounters.Status;
if (isMenuOpen && selectedPage == 0 && gambitCountText)
{
int count = GambitEncounters.GambitCount();
GambitSession session = GambitSession.Instance;
// Example: 3 gambits with a maximum of 3 gives "Gambits in level: 3 / 3 - Limit reached" in
// orange. Before the session is ready, the maximum shows as "?" and the limit never counts as
// reached.
bool full = session.Ready && count >= session.Rules.MaximumGambits;
string max = session.Ready ? session.Rules.MaximumGambits.ToString() : "?";
gambitCountText.text = $"Gambits in level: {count} / {max}" + (full ? " - Limit reached" : "");
gambitCountText.color = Color.Lerp(gambitCountText.color, full ? repoOrange : Color.white, MotionBlend());
}
}
private static void UpdateFooterText()
{
if (FooterHintText) FooterHintText.text = "Press " + KeyName(GambitConfig.MenuKeybind.Value) + " to Close";
}
/// <summary>
/// Creates a child UI object with a RectTransform. SetParent with false keeps the local size and
/// position as given rather than preserving world placement.
/// </summary>
private static GameObject RectObject(string name, Transform parent, Vector2 size, Vector2 position)
{
GameObject go = new(name, typeof(RectTransform));
go.transform.SetParent(parent, false);
RectTransform rt = go.GetComponent<RectTransform>();
rt.sizeDelta = size;
rt.anchoredPosition = position;
return go;
}
/// <summary>
/// Anchors the rect to the parent's corners with zero offsets, so it fills the parent exactly.
/// </summary>
private static void Stretch(RectTransform rect)
{
rect.anchorMin = Vector2.zero;
rect.anchorMax = Vector2.one;
rect.offsetMin = rect.offsetMax = Vector2.zero;
}
/// <summary>
/// Builds the full hierarchy: root with fade group, dimmer, then a 500x350 window holding title,
/// reset button, tabs, the clipped scroll viewport with three pages, the scrollbar, status and
/// footer. Positions are offsets from each parent's center.
/// </summary>
private static void CreateSettingsMenu()
{
// Prefers the menu holder. It falls back to the HUD and gives up when neither exists.
Transform parent = MenuHolder.instance ? MenuHolder.instance.transform : GameObject.Find("Game Hud")?.transform;
if (!parent) return;
pages.Clear();
tabs.Clear();
isMenuOpen = false;
introLerp = 0f;
GameObject nativeText = GameObject.Find("Tax Haul");
if (nativeText && nativeText.GetComponent<TMP_Text>()) nativeFont = nativeText.GetComponent<TMP_Text>().font;
SettingsPanel = RectObject("GambitGambler_SettingsRoot", parent, Vector2.zero, Vector2.zero);
SettingsPanel.layer = parent.gameObject.layer;
SettingsCanvasGroup = SettingsPanel.AddComponent<CanvasGroup>();
SettingsCanvasGroup.blocksRaycasts = true;
SettingsCanvasGroup.alpha = 0f;
// Left disabled. The component serves only as this panel's identity in OtherMenuOpen.
SettingsMenuPage = SettingsPanel.AddComponent<MenuPage>();
SettingsMenuPage.enabled = false;
Stretch(SettingsPanel.GetComponent<RectTransform>());
GameObject dimmer = RectObject("Dimmer", SettingsPanel.transform, Vector2.zero, Vector2.zero);
Stretch(dimmer.GetComponent<RectTransform>());
dimmer.AddComponent<Image>().color = new Color(0f, 0f, 0f, 0.7f);
WindowContainer = RectObject("WindowContainer", SettingsPanel.transform, new Vector2(500f, 350f), Vector2.zero);
WindowContainer.AddComponent<Image>().color = new Color(0.02f, 0.02f, 0.02f, 0.4f);
CreateTextElement("Title", "GAMBIT GAMBLER SETTINGS", 36, new Vector2(0f, 130f), WindowContainer.transform, repoOrange, TextAlignmentOptions.Center, new Vector2(480f, 60f));
CreateResetButton(new Vector2(0f, 90f), WindowContainer.transform);
// A 380x145 window onto the pages. RectMask2D clips whatever scrolls outside it.
GameObject viewport = RectObject("Viewport", WindowContainer.transform, new Vector2(380f, 145f), new Vector2(-8f, -42.5f));
scrollViewport = viewport.GetComponent<RectTransform>();
viewport.AddComponent<RectMask2D>();
// The ScrollRect is disabled, so its own drag and late-update handling stay off. ScrollInput sets
// its normalized position directly, and the component keeps the content reference.
scrollRect = WindowContainer.AddComponent<ScrollRect>();
scrollRect.viewport = scrollViewport;
scrollRect.horizontal = false;
scrollRect.vertical = true;
scrollRect.inertia = false;
scrollRect.movementType = ScrollRect.MovementType.Clamped;
scrollRect.enabled = false;
// The track sits at x = 195, just right of the viewport, with the same height and vertical offset.
GameObject track = RectObject("Scrollbar", WindowContainer.transform, new Vector2(12f, 145f), new Vector2(195f, -42.5f));
Image border = track.AddComponent<Image>();
border.color = repoBlueBorder;
GameObject trackHole = RectObject("InnerHole", track.transform, new Vector2(8f, 141f), Vector2.zero);
trackHole.AddComponent<Image>().color = new Color(0f, 0f, 0f, 0.95f);
GameObject handle = RectObject("Handle", track.transform, Vector2.zero, Vector2.zero);
RectTransform handleRect = handle.GetComponent<RectTransform>();
Stretch(handleRect);
handleRect.offsetMin = new Vector2(2f, 2f);
handleRect.offsetMax = new Vector2(-2f, -2f);
handle.AddComponent<Image>().color = repoBlueBorder;
// Disabled like the ScrollRect. UpdateScrollbar only sets its size and value for display, and
// ScrollInput handles the dragging.
scrollBar = track.AddComponent<Scrollbar>();
scrollBar.handleRect = handleRect;
scrollBar.direction = Scrollbar.Direction.BottomToTop;
scrollBar.transition = Selectable.Transition.None;
scrollBar.enabled = false;
ScrollInput input = WindowContainer.AddComponent<ScrollInput>();
input.Track = track.GetComponent<RectTransform>();
input.Border = border;
string[] titles = ["ENCOUNTERS", "REWARDS", "PENALTIES"];
for (int index = 0; index < titles.Length; index++)
{
// Copies the loop index. Without it, every tab's lambda would share the single loop variable and
// see 3 after the loop, which is out of range for pages.
int selected = index;
// Tabs sit at x = -130, 0 and 130, each 120 wide.
tabs.Add(CreateAction(titles[index], new Vector2(-130 + index * 130, 55f), new Vector2(120f, 26f), WindowContainer.transform, () => SelectPage(selected), () => true));
tabs[index].gameObject.AddComponent<SelectionColor>().Selected = () => selectedPage == selected;
// Pages are anchored at the top center of the viewport. The encounters page is 350 tall and the
// others 250, giving 205 and 105 units of scroll against the 145 viewport.
GameObject page = RectObject(titles[index], viewport.transform, new Vector2(380f, index == 0 ? 350f : 250f), Vector2.zero);
RectTransform pageRect = page.GetComponent<RectTransform>();
pageRect.anchorMax = pageRect.anchorMin = new Vector2(0.5f, 1f);
pageRect.pivot = new Vector2(0.5f, 1f);
pageRect.anchoredPosition = Vector2.zero;
pages.Add(page);
// Each page gets its own keybind row, placed lower on the taller encounters page.
CreateKeybindRow("MENU KEYBIND", new Vector2(0f, index == 0 ? -115f : -70f), page.transform);
}
Transform encounterPage = pages[0].transform;
Transform rewardPage = pages[1].transform;
Transform penaltyPage = pages[2].transform;
CreateSettingRow("EXTRA ENCOUNTERS", new Vector2(0f, 150f), encounterPage, () => GambitSession.Instance.Rules.ExtraEncounters, value => GambitSession.Instance.Change(rules => rules.ExtraEncounters = value));
CreateSlider("ADDITIONAL SPAWN CHANCE", new Vector2(0f, 95f), encounterPage, 0f, 100f, 1f, () => GambitSession.Instance.Rules.SpawnChance, value => GambitSession.Instance.Change(rules => rules.SpawnChance = value), "%");
// The slider yields a float, which is rounded to a whole gambit count before it is stored.
CreateSlider("MAXIMUM GAMBITS", new Vector2(0f, 35f), encounterPage, 1f, 5f, 1f, () => GambitSession.Instance.Rules.MaximumGambits, value => GambitSession.Instance.Change(rules => rules.MaximumGambits = Mathf.RoundToInt(value)), "");
gambitCountText = CreateTextElement("GambitCount", "", 18, new Vector2(0f, -14.25f), encounterPage, Color.white, TextAlignmentOptions.Center, new Vector2(380f, 24f));
gambitCountText.enableAutoSizing = true;
gambitCountText.fontSizeMin = 14f;
gambitCountText.fontSizeMax = 18f;
gambitCountText.textWrappingMode = TextWrappingModes.NoWrap;
// Spawning is allowed only when editing is allowed, the run is in a level whose generation is
// done, no spawn is in progress and the gambit limit is not reached. ActionHandler checks this
// every frame.
CreateAction("SPAWN GAMBIT NOW", new Vector2(0f, -55f), new Vector2(380f, 35f), encounterPage, GambitEncounters.SpawnNow, () => GambitSession.CanEdit && SemiFunc.RunIsLevel() && SemiFunc.LevelGenDone() && !GambitEncounters.Spawning && !GambitEncounters.AtLimit());
CreateSlider("REWARD MULTIPLIER", new Vector2(0f, 95f), rewardPage, 0f, 5f, 0.1f, () => GambitSession.Instance.Rules.RewardMultiplier, value => GambitSession.Instance.Change(rules => rules.RewardMultiplier = value), "x");
CreateTextElement("DeliveryLabel", "PAYOUT DELIVERY", 20, new Vector2(0f, 40f), rewardPage, Color.white, TextAlignmentOptions.Center, new Vector2(380f, 30f));
string[] modes = ["CURRENT", "BAGS ONLY", "DEPOSIT"];
for (int index = 0; index < modes.Length; index++)
{
// Label i maps to PayoutDelivery value i. The variable is declared inside the loop, so each
// button's lambdas capture their own mode.
PayoutDelivery mode = (PayoutDelivery)index;
TextMeshProUGUI button = CreateAction(modes[index], new Vector2(-125 + index * 125, 0f), new Vector2(120f, 35f), rewardPage, () => GambitSession.Instance.Change(rules => rules.Delivery = mode), () => GambitSession.CanEdit);
button.gameObject.AddComponent<SelectionColor>().Selected = () => GambitSession.Instance.Rules.Delivery == mode;
}
CreateSlider("STEAL MULTIPLIER", new Vector2(0f, 95f), penaltyPage, 0f, 3f, 0.1f, () => GambitSession.Instance.Rules.StealMultiplier, value => GambitSession.Instance.Change(rules => rules.StealMultiplier = value), "x");
CreateSlider("BANKRUPTCY LOSS", new Vector2(0f, 35f), penaltyPage, 0f, 100f, 1f, () => GambitSession.Instance.Rules.BankruptcyPercent, value => GambitSession.Instance.Change(rules => rules.BankruptcyPercent = value), "%");
CreateSettingRow("ALERT NEARBY ENEMIES", new Vector2(0f, -25f), penaltyPage, () => GambitSession.Instance.Rules.AlertEnemies, value => GambitSession.Instance.Change(rules => rules.AlertEnemies = value));
statusText = CreateTextElement("Status", "", 16, new Vector2(0f, -130f), WindowContainer.transform, Color.gray, TextAlignmentOptions.Center, new Vector2(400f, 22f));
statusText.enableAutoSizing = true;
statusText.fontSizeMin = 11f;
statusText.fontSizeMax = 16f;
statusText.textWrappingMode = TextWrappingModes.NoWrap;
FooterHintText = CreateTextElement("Hint", "", 18, new Vector2(0f, -155f), WindowContainer.transform, Color.white, TextAlignmentOptions.Center, new Vector2(380f, 24f));
// selectedPage survives Cleanup, so a rebuilt panel reopens on the last tab.
SelectPage(selectedPage);
SettingsPanel.SetActive(false);
}
/// <summary>
/// Shows only the chosen page, makes it the ScrollRect content and jumps to the top.
/// </summary>
private static void SelectPage(int index)
{
selectedPage = index;
for (int i = 0; i < pages.Count; i++) pages[i].SetActive(i == index);
scrollRect.content = pages[index].GetComponent<RectTransform>();
scrollRect.content.anchoredPosition = Vector2.zero;
SetScrollPosition(1f, true);
}
/// <summary>
/// Clamps the goal to 0..1. With immediate, the ScrollRect jumps there; otherwise ScrollInput eases
/// toward it over the next frames.
/// </summary>
private static void SetScrollPosition(float value, bool immediate = false)
{
scrollTarget = Mathf.Clamp01(value);
if (immediate) scrollRect.verticalNormalizedPosition = scrollTarget;
UpdateScrollbar();
}
/// <summary>
/// The handle fraction is the track's width over its height, so the 12x145 track gives about 0.083
/// whatever the content length. The value mirrors the scroll position without firing the
/// scrollbar's callbacks.
/// </summary>
private static void UpdateScrollbar()
{
RectTransform rect = (RectTransform)scrollBar.transform;
scrollBar.size = Mathf.Clamp01(rect.rect.width / rect.rect.height);
scrollBar.SetValueWithoutNotify(Mathf.Clamp01(scrollRect.verticalNormalizedPosition));
}
/// <summary>
/// Runs on the window each frame. It drags the scrollbar handle, applies the mouse wheel over the
/// track or viewport, and eases the ScrollRect toward scrollTarget.
/// </summary>
private sealed class ScrollInput : MonoBehaviour
{
public RectTransform Track;
public Image Border;
private bool dragging;
private bool wasHovering;
private float grabOffset;
private void OnDisable() => dragging = false;
private void Update()
{
// While closed or capturing a key, any drag is dropped and the goal is synced to the real
// position, so nothing jumps when input resumes.
if (!isMenuOpen || KeybindHandler.IsRebinding) { dragging = false; scrollTarget = scrollRect.verticalNormalizedPosition; return; }
bool hover = Hover(Track);
Border.color = Color.Lerp(Border.color, hover || dragging ? Color.white : repoBlueBorder, MotionBlend());
if (hover && !wasHovering && MenuManager.instance) MenuManager.instance.MenuEffectHover();
wasHovering = hover;
if (hover && Input.GetMouseButtonDown(0))
{
dragging = true;
// Finds where the press lands relative to the handle. Example: on a 145-tall track with size
// 0.083, span ≈ 6 and the handle center runs from -66.5 to 66.5. At value 1, a click at y = 63
// keeps an offset of -3.5 so the handle does not jump, while a click at y = 40 falls outside the
// handle and snaps it to the cursor.
float mouse = Track.InverseTransformPoint(MenuCursor.instance.transform.position).y;
float span = Track.rect.height * scrollBar.size * 0.5f;
float center = Mathf.Lerp(Track.rect.yMin + span, Track.rect.yMax - span, scrollBar.value);
grabOffset = Mathf.Abs(mouse - center) <= span ? mouse - center : 0f;
}
if (dragging)
{
if (!MenuCursor.instance || !Input.GetMouseButton(0)) dragging = false;
else
{
float span = Track.rect.height * scrollBar.size * 0.5f;
float mouse = Track.InverseTransformPoint(MenuCursor.instance.transform.position).y - grabOffset;
// Maps the cursor back through the handle's travel range to 0..1. Bottom-to-top direction means
// the top of the track is 1, the top of the content.
SetScrollPosition(Mathf.InverseLerp(Track.rect.yMin + span, Track.rect.yMax - span, mouse), true);
}
}
else if (!Input.GetMouseButton(0) && (hover || Hover(scrollViewport)))
{
// Scrollable distance in content units. Example: 350 - 145 = 205, so one wheel notch moves 22/205
// ≈ 0.107. Upward wheel motion raises the value toward the top. When the content fits, max is 0 or
// less and the wheel does nothing.
float max = scrollRect.content.rect.height - scrollViewport.rect.height;
if (max > 0f && Input.mouseScrollDelta.y != 0f) SetScrollPosition(scrollTarget + Input.mouseScrollDelta.y * 22f / max);
}
float value = Mathf.Lerp(scrollRect.verticalNormalizedPosition, scrollTarget, MotionBlend());
// Snaps once within 0.0005 so the exponential ease does not creep forever.
if (Mathf.Abs(value - scrollTarget) < 0.0005f) value = scrollTarget;
scrollRect.verticalNormalizedPosition = value;
UpdateScrollbar();
}
}
/// <summary>
/// The reset line. Hovering needs editing to be allowed. A click restores the default rules and
/// sets the menu key back to F6.
/// </summary>
private sealed class ResetHandler : MonoBehaviour
{
public TextMeshProUGUI Text;
public RectTransform Rect;
private bool wasHovering;
private void Update()
{
// Does nothing while closed, including during the fade-out.
if (!isMenuOpen) return;
bool hover = GambitSession.CanEdit && Hover(Rect);
Text.color = Color.Lerp(Text.color, hover ? Color.white : Color.gray, MotionBlend());
Text.rectTransform.anchoredPosition = Vector2.Lerp(Text.rectTransform.anchoredPosition, hover ? new Vector2(2f, 0f) : Vector2.zero, MotionBlend());
if (hover && !wasHovering && MenuManager.instance) MenuManager.instance.MenuEffectHover();
wasHovering = hover;
if (hover && Input.GetMouseButtonDown(0))
{
GambitSession.Instance.ResetRules();
GambitConfig.MenuKeybind.Value = KeyCode.F6;
UpdateFooterText();
if (MenuManager.instance) MenuManager.instance.MenuEffectClick(MenuManager.MenuClickEffectType.Confirm, null, -1f, -1f, true, true);
}
}
}
/// <summary>
/// Generic button. The Enabled predicate is checked every frame, and a disabled button neither
/// highlights nor responds to clicks.
/// </summary>
private sealed class ActionHandler : MonoBehaviour
{
public RectTransform Rect;
public Image Border;
public TextMeshProUGUI Text;
public Action Action;
public Func<bool> Enabled;
private bool wasHovering;
private void Update()
{
if (!isMenuOpen) return;
bool enabled = Enabled();
bool hover = enabled && Hover(Rect);
Border.color = Color.Lerp(Border.color, hover ? Color.white : repoBlueBorder, MotionBlend());
// Only fades the label when no SelectionColor is present, so tabs and delivery buttons do not have
// two components pulling the same color.
if (!GetComponentInChildren<SelectionColor>()) Text.color = Color.Lerp(Text.color, enabled ? Color.white : Color.gray, MotionBlend());
if (hover && !wasHovering && MenuManager.instance) MenuManager.instance.MenuEffectHover();
wasHovering = hover;
if (hover && Input.GetMouseButtonDown(0))
{
Action();
if (MenuManager.instance) MenuManager.instance.MenuEffectClick(MenuManager.MenuClickEffectType.Confirm, null, -1f, -1f, true, true);
}
}
}
/// <summary>
/// Fades its text to orange while the predicate holds and to white otherwise. It has no open check,
/// so it also runs during the fade-out.
/// </summary>
private sealed class SelectionColor : MonoBehaviour
{
public Func<bool> Selected;
private void Update()
{
TextMeshProUGUI text = GetComponent<TextMeshProUGUI>();
text.color = Color.Lerp(text.color, Selected() ? repoOrange : Color.white, MotionBlend());
}
}
/// <summary>
/// A slider that previews while dragging and calls Setter once, on mouse release, so the session
/// changes once per drag rather than every frame.
/// </summary>
private sealed class SliderHandler : MonoBehaviour
{
public RectTransform Track;
public RectTransform Handle;
public TextMeshProUGUI Value;
public Image Border;
public float Min, Max, Step;
public Func<float> Getter;
public Action<float> Setter;
public string Suffix;
private bool dragging;
private bool wasHovering;
private float preview;
private void OnDisable() => dragging = false;
private void Update()
{
bool editable = GambitSession.CanEdit && GambitSession.Instance.Ready;
// With no cursor, the point is infinite, so the hover test below fails.
Vector3 mouse = MenuCursor.instance ? Track.InverseTransformPoint(MenuCursor.instance.transform.position) : Vector3.positiveInfinity;
// The hit band reaches 10 units past each end of the track and 13 above or below its center line.
// It also requires the cursor inside the viewport, so scrolled-out sliders ignore the mouse.
bool hover = editable && isMenuOpen && Hover(scrollViewport) && mouse.x >= Track.rect.xMin - 10f && mouse.x <= Track.rect.xMax + 10f && Mathf.Abs(mouse.y) <= 13f;
if (!editable || !isMenuOpen) dragging = false;
if (hover && !wasHovering && MenuManager.instance) MenuManager.instance.MenuEffectHover();
wasHovering = hover;
Border.color = Color.Lerp(Border.color, hover || dragging ? Color.white : repoBlueBorder, MotionBlend());
if (hover && Input.GetMouseButtonDown(0)) dragging = true;
if (dragging && MenuCursor.instance)
{
float x = Track.InverseTransformPoint(MenuCursor.instance.transform.position).x;
// Snaps the cursor position to the step. Example: range 0..5, step 0.1, track from -120 to 120,
// cursor at x = 30 gives t = 0.625, then 3.125, then 31.25 steps, rounded to 31, so 3.1.
preview = Mathf.Round(Mathf.Lerp(Min, Max, Mathf.InverseLerp(Track.rect.xMin, Track.rect.xMax, x)) / Step) * Step;
preview = Mathf.Clamp(preview, Min, Max);
if (Input.GetMouseButtonUp(0)) { dragging = false; Setter(preview); }
}
// Shows the preview while dragging and the stored value otherwise. Fractional steps print one
// decimal, e.g. "3.1x"; whole steps print e.g. "50%".
float shown = dragging ? preview : Getter();
Vector2 target = new(Mathf.Lerp(Track.rect.xMin, Track.rect.xMax, Mathf.InverseLerp(Min, Max, shown)), 0f);
Handle.anchoredPosition = Vector2.Lerp(Handle.anchoredPosition, target, MotionBlend(24f));
Value.text = shown.ToString(Step < 1f ? "0.0" : "0") + Suffix;
Value.color = Color.Lerp(Value.color, editable ? Color.white : Color.gray, MotionBlend());
}
}
/// <summary>
/// The rebind button has three states: idle, listening, and a 1.2 s error display after an invalid
/// key. IsRebinding is static and shared by the rows on every page, and UpdateTick and ScrollInput
/// read it.
/// </summary>
private class KeybindHandler : MonoBehaviour
{
public static bool IsRebinding = false;
private Image border, btnBg;
private TextMeshProUGUI keyText;
private RectTransform btnRect;
private bool listening = false;
private bool isHovering = false;
private Vector2 originalTextPos;
public void Setup(Image b, Image bg, TextMeshProUGUI t, RectTransform rect)
{
border = b; btnBg = bg; keyText = t; btnRect = rect;
originalTextPos = keyText.rectTransform.anchoredPosition;
}
/// <summary>
/// Runs when SelectPage hides this row's page or the panel deactivates, cancelling any capture in
/// progress.
/// </summary>
private void OnDisable()
{
listening = false;
IsRebinding = false;
invalidTimer = 0f;
}
private void Update()
{
// Closing the panel mid-capture cancels it and restores the current key label.
if (!isMenuOpen)
{
if (listening)
{
listening = false;
IsRebinding = false;
keyText.text = KeyName(GambitConfig.MenuKeybind.Value);
btnBg.color = repoBlueActive;
}
return;
}
// During the error display, the rest of Update is skipped. When the timer runs out, listening
// resumes. IsRebinding stays set throughout, so the menu key and Escape stay blocked.
if (invalidTimer > 0f)
{
invalidTimer -= Time.unscaledDeltaTime;
if (invalidTimer <= 0f)
{
listening = true;
keyText.text = "[PRESS KEY]";
keyText.color = repoYellow;
btnBg.color = repoOrange;
}
else
{
return;
}
}
if (listening)
{
if (Input.anyKeyDown)
{
// Scans every KeyCode for one pressed this frame. The first match in enumeration order wins.
foreach (KeyCode key in Enum.GetValues(typeof(KeyCode)))
{
if (Input.GetKeyDown(key))
{
// Mouse buttons are refused, so a click cannot become the menu key.
if (key == KeyCode.Mouse0 || key == KeyCode.Mouse1 || key == KeyCode.Mouse2)
{
keyText.text = "INVALID INPUT";
keyText.color = Color.red;
invalidTimer = 1.2f;
if (MenuManager.instance != null) MenuManager.instance.MenuEffectClick(MenuManager.MenuClickEffectType.Deny, null, -1f, -1f, true, true);
return;
}
// Escape is refused too. UpdateTick skips Escape while IsRebinding is set, so here it only shows
// the error.
if (key == KeyCode.Escape)
{
keyText.text = "INVALID INPUT";
keyText.color = Color.red;
invalidTimer = 1.2f;
if (MenuManager.instance != null) MenuManager.instance.MenuEffectClick(MenuManager.MenuClickEffectType.Deny, null, -1f, -1f, true, true);
return;
}
// The accepted key is written to config at once, and the footer is refreshed to name it.
GambitConfig.MenuKeybind.Value = key;
listening = false;
IsRebinding = false;
UpdateFooterText();
if (MenuManager.instance != null) MenuManager.instance.MenuEffectClick(MenuManager.MenuClickEffectType.Confirm, null, -1f, -1f, true, true);
keyText.text = KeyName(key);
btnBg.color = repoBlueActive;
break;
}
}
}
}
else
{
bool hover = IsMouseOver(btnRect);
if (hover && !isHovering && MenuManager.instance != null) MenuManager.instance.MenuEffectHover();
isHovering = hover;
border.color = Color.Lerp(border.color, hover ? Color.white : repoBlueBorder, MotionBlend());
keyText.rectTransform.anchoredPosition = Vector2.Lerp(keyText.rectTransform.anchoredPosition, hover ? new Vector2(originalTextPos.x + 2f, originalTextPos.y) : originalTextPos, MotionBlend());
// The click that starts listening is read in this idle branch. Capture begins on the next frame,
// so that same click is never taken as the new key.
if (hover && Input.GetMouseButtonDown(0))
{
listening = true;
IsRebinding = true;
btnBg.color = repoOrange;
keyText.text = "[PRESS KEY]";
keyText.color = repoYellow;
if (MenuManager.instance != null) MenuManager.instance.MenuEffectClick(MenuManager.MenuClickEffectType.Action, null, -1f, -1f, true, true);
}
// The idle label is refreshed from config each frame, so a reset or a rebind made on another
// page's row shows up here.
if (!listening && invalidTimer <= 0f)
{
keyText.text = KeyName(GambitConfig.MenuKeybind.Value);
keyText.color = Color.white;
if (!hover) btnBg.color = repoBlueActive;
}
}
}
/// <summary>
/// Seconds left on the "INVALID INPUT" display. At 0 or below, no error is showing.
/// </summary>
private float invalidTimer = 0f;
private bool IsMouseOver(RectTransform target) => Hover(target);
}
/// <summary>
/// Drives an ON/OFF toggle. A highlighted block slides to x = -30 for ON or 30 for OFF beneath the
/// labels, and its orange glow pops after a click. Hover tests use the two hitbox rects registered
/// by CreateHitbox.
/// </summary>
private class RepoRowHandler : MonoBehaviour
{
private Image border, onHover, offHover;
private RectTransform activeGroup, glow, onRect, offRect;
private TextMeshProUGUI onText, offText;
private Func<bool> getter;
private Action<bool> setter;
private bool isHoveringAny = false;
private bool isClickAnimActive = false;
private float popScale = 0f;
private float flickerTimer = 0f;
public void Setup(Image brd, RectTransform h, RectTransform g, TextMeshProUGUI on, TextMeshProUGUI off, Func<bool> get, Action<bool> set, Image hOn, Image hOff)
{
border = brd; activeGroup = h; glow = g;
onText = on; offText = off; getter = get; setter = set;
onHover = hOn; offHover = hOff;
}
public void SetOnTarget(RectTransform r) => onRect = r;
public void SetOffTarget(RectTransform r) => offRect = r;
private void Update()
{
if (!isMenuOpen) return;
bool editable = GambitSession.CanEdit && GambitSession.Instance.Ready;
bool state = getter();
bool isHoveringOn = editable && IsMouseOver(onRect);
bool isHoveringOff = editable && IsMouseOver(offRect);
// The hover tint shows only on the side that would change the value.
if (onHover) onHover.enabled = isHoveringOn && !state;
if (offHover) offHover.enabled = isHoveringOff && state;
bool isHoveringAnyCurrent = isHoveringOn || isHoveringOff;
if (isHoveringAnyCurrent)
{
if (!isHoveringAny && MenuManager.instance != null) MenuManager.instance.MenuEffectHover();
if (Input.GetMouseButtonDown(0))
{
// Clicking the side that is already selected does nothing.
bool desired = isHoveringOn ? true : (isHoveringOff ? false : state);
if (desired != state)
{
setter(desired);
// For 0.25 s after a change, the selected label turns orange.
flickerTimer = 0.25f;
isClickAnimActive = true;
popScale = 0f;
if (MenuManager.instance != null) MenuManager.instance.MenuEffectClick(MenuManager.MenuClickEffectType.Tick, null, -1f, -1f, true, true);
}
}
}
isHoveringAny = isHoveringAnyCurrent;
border.color = Color.Lerp(border.color, isHoveringAny ? Color.white : repoBlueBorder, MotionBlend(10f));
Vector2 targetPos = state ? new Vector2(-30f, 0f) : new Vector2(30f, 0f);
activeGroup.anchoredPosition = Vector2.Lerp(activeGroup.anchoredPosition, targetPos, MotionBlend(25f));
// After a click, the glow first shrinks toward zero while the block slides. Once the block is
// within 1 unit of its target, the glow grows to 1.4 at 12 per second (about 0.12 s). The other
// branch then eases it back.
if (isClickAnimActive)
{
glow.localScale = Vector3.Lerp(glow.localScale, Vector3.zero, MotionBlend(40f));
if (Vector2.Distance(activeGroup.anchoredPosition, targetPos) < 1.0f)
{
popScale = Mathf.MoveTowards(popScale, 1.4f, Time.unscaledDeltaTime * 12f);
glow.localScale = Vector3.one * popScale;
if (popScale >= 1.4f) isClickAnimActive = false;
}
}
else
{
// The glow rests at 1.15 while the cursor is over the already selected side, and at 1 otherwise.
float targetGlowScale = ((state && isHoveringOn) || (!state && isHoveringOff)) ? 1.15f : 1f;
glow.localScale = Vector3.Lerp(glow.localScale, new Vector3(targetGlowScale, targetGlowScale, 1f), MotionBlend(15f));
}
if (flickerTimer > 0f)
{
flickerTimer -= Time.unscaledDeltaTime;
onText.color = state ? repoOrange : Color.white;
offText.color = !state ? repoOrange : Color.white;
}
else
{
onText.color = Color.white;
offText.color = Color.white;
}
}
private bool IsMouseOver(RectTransform target) => Hover(target);
}
/// <summary>
/// Tests the menu cursor against the target's own rect in local space. For anything inside the
/// scroll viewport, the cursor must also lie inside the viewport, so clipped controls cannot be
/// hovered or clicked.
/// </summary>
private static bool Hover(RectTransform target)
{
if (!target || !MenuCursor.instance) return false;
if (scrollViewport && target.IsChildOf(scrollViewport) && !scrollViewport.rect.Contains(scrollViewport.InverseTransformPoint(MenuCursor.instance.transform.position))) return false;
return target.rect.Contains(target.InverseTransformPoint(MenuCursor.instance.transform.position));
}
/// <summary>
/// Tags a toggle hitbox with the value it selects.
/// </summary>
private class RepoButton : MonoBehaviour
{
public bool targetValue;
}
private static void CreateResetButton(Vector2 position, Transform parent)
{
GameObject btn = RectObject("ResetBtn", parent, new Vector2(380f, 25f), position);
TextMeshProUGUI txt = CreateTextElement("Label", "RESET TO DEFAULT SETTINGS", 18, Vector2.zero, btn.transform, Color.gray, TextAlignmentOptions.Center, new Vector2(380f, 25f));
ResetHandler reset = btn.AddComponent<ResetHandler>();
reset.Text = txt;
reset.Rect = btn.GetComponent<RectTransform>();
}
/// <summary>
/// Builds a bordered button: a blue border image, a black inner box 4 units smaller and a label 8x4
/// smaller. It returns the label so callers can add SelectionColor or keep it as a tab.
/// </summary>
private static TextMeshProUGUI CreateAction(string label, Vector2 position, Vector2 size, Transform parent, Action action, Func<bool> enabled)
{
GameObject root = RectObject(label, parent, size, position);
Image border = root.AddComponent<Image>();
border.color = repoBlueBorder;
GameObject hole = RectObject("InnerHole", root.transform, size - new Vector2(4f, 4f), Vector2.zero);
hole.AddComponent<Image>().color = new Color(0f, 0f, 0f, 0.95f);
TextMeshProUGUI text = CreateTextElement("Label", label, 18, Vector2.zero, hole.transform, Color.white, TextAlignmentOptions.Center, size - new Vector2(8f, 4f));
ActionHandler handler = root.AddComponent<ActionHandler>();
handler.Rect = root.GetComponent<RectTransform>();
handler.Border = border;
handler.Text = text;
handler.Action = action;
handler.Enabled = enabled;
return text;
}
private static void CreateSlider(string label, Vector2 position, Transform parent, float min, float max, float step, Func<float> getter, Action<float> setter, string suffix)
{
GameObject root = RectObject(label, parent, new Vector2(380f, 52f), position);
Image border = root.AddComponent<Image>();
border.color = repoBlueBorder;
GameObject hole = RectObject("InnerHole", root.transform, new Vector2(376f, 48f), Vector2.zero);
hole.AddComponent<Image>().color = new Color(0f, 0f, 0f, 0.95f);
CreateTextElement("Label", label, 18, new Vector2(0f, 12f), hole.transform, Color.white, TextAlignmentOptions.Left, new Vector2(360f, 24f));
GameObject track = RectObject("Track", hole.transform, new Vector2(240f, 6f), new Vector2(-35f, -11f));
track.AddComponent<Image>().color = repoBlueActive;
GameObject handle = RectObject("Handle", track.transform, new Vector2(8f, 16f), Vector2.zero);
handle.AddComponent<Image>().color = repoOrange;
TextMeshProUGUI value = CreateTextElement("Value", "", 18, new Vector2(140f, -11f), hole.transform, Color.white, TextAlignmentOptions.Center, new Vector2(70f, 24f));
SliderHandler handler = root.AddComponent<SliderHandler>();
handler.Track = track.GetComponent<RectTransform>();
handler.Handle = handle.GetComponent<RectTransform>();
handler.Value = value;
handler.Border = border;
handler.Min = min;
handler.Max = max;
handler.Step = step;
handler.Getter = getter;
handler.Setter = setter;
handler.Suffix = suffix;
// Places the handle directly at the current value, so it does not slide in from the center the
// first time it is shown. The track's rect already has its 240 width because of the default center
// anchors.
handler.Handle.anchoredPosition = new Vector2(Mathf.Lerp(handler.Track.rect.xMin, handler.Track.rect.xMax, Mathf.InverseLerp(min, max, getter())), 0f);
}
/// <summary>
/// Builds a row as a chain: row, blue border, black inner box, then a left label and a 120-wide key
/// button on the right. The handler sits on the row itself.
/// </summary>
private static void CreateKeybindRow(string label, Vector2 pos, Transform parent)
{
GameObject row = new(label + "_Row");
row.transform.SetParent(parent, false);
RectTransform rt = row.AddComponent<RectTransform>();
rt.sizeDelta = new Vector2(380f, 35f);
rt.anchoredPosition = pos;
GameObject border = new("Border");
border.transform.SetParent(row.transform, false);
RectTransform bRect = border.AddComponent<RectTransform>();
bRect.sizeDelta = rt.sizeDelta;
Image b = border.AddComponent<Image>();
b.color = repoBlueBorder;
GameObject hole = new("InnerHole");
hole.transform.SetParent(border.transform, false);
RectTransform hRect = hole.AddComponent<RectTransform>();
hRect.sizeDelta = new Vector2(376f, 31f);
hole.AddComponent<Image>().color = new Color(0f, 0f, 0f, 0.95f);
CreateTextElement("Label", label, 20, new Vector2(-60f, 0f), hole.transform, Color.white, TextAlignmentOptions.Left, new Vector2(240f, 35f), -2f);
GameObject btn = new("KeybindBtn");
btn.transform.SetParent(hole.transform, false);
RectTransform btnRect = btn.AddComponent<RectTransform>();
btnRect.sizeDelta = new Vector2(120f, 31f);
btnRect.anchoredPosition = new Vector2(128f, 0f);
Image bg = btn.AddComponent<Image>();
bg.color = repoBlueActive;
TextMeshProUGUI keyText = CreateTextElement("KeyText", KeyName(GambitConfig.MenuKeybind.Value), 20, Vector2.zero, btn.transform, Color.white, TextAlignmentOptions.Center, new Vector2(120f, 35f), -2f);
KeybindHandler handler = row.AddComponent<KeybindHandler>();
handler.Setup(b, bg, keyText, btnRect);
}
/// <summary>
/// Builds a toggle row. Inside the toggle box, children are drawn in creation order: hover tints,
/// then the sliding group (glow under the blue body), then the ON and OFF labels, then the hitboxes
/// on top.
/// </summary>
private static void CreateSettingRow(string label, Vector2 pos, Transform parent, Func<bool> getter, Action<bool> setter)
{
GameObject row = new(label + "_Row");
row.transform.SetParent(parent, false);
RectTransform rt = row.AddComponent<RectTransform>();
rt.sizeDelta = new Vector2(380f, 35f);
rt.anchoredPosition = pos;
GameObject border = new("Border");
border.transform.SetParent(row.transform, false);
RectTransform bRect = border.AddComponent<RectTransform>();
bRect.sizeDelta = rt.sizeDelta;
Image b = border.AddComponent<Image>();
b.color = repoBlueBorder;
GameObject hole = new("InnerHole");
hole.transform.SetParent(border.transform, false);
RectTransform hRect = hole.AddComponent<RectTransform>();
hRect.sizeDelta = new Vector2(376f, 31f);
hole.AddComponent<Image>().color = new Color(0f, 0f, 0f, 0.95f);
CreateTextElement("Label", label, 20, new Vector2(-60f, 0f), hole.transform, Color.white, TextAlignmentOptions.Left, new Vector2(240f, 35f), -2f);
GameObject toggleBox = new("ToggleBox");
toggleBox.transform.SetParent(hole.transform, false);
RectTransform btRect = toggleBox.AddComponent<RectTransform>();
btRect.sizeDelta = new Vector2(120f, 31f);
btRect.anchoredPosition = new Vector2(128f, 0f);
GameObject hOnGo = new("OnHover");
hOnGo.transform.SetParent(toggleBox.transform, false);
Image hOn = hOnGo.AddComponent<Image>();
hOn.color = repoHover;
hOn.enabled = false;
RectTransform hOnRect = hOnGo.GetComponent<RectTransform>();
if (hOnRect) hOnRect.sizeDelta = new Vector2(60, 31);
hOnRect.anchoredPosition = new Vector2(-30f, 0f);
GameObject hOffGo = new("OffHover");
hOffGo.transform.SetParent(toggleBox.transform, false);
Image hOff = hOffGo.AddComponent<Image>();
hOff.color = repoHover;
hOff.enabled = false;
RectTransform hOffRect = hOffGo.GetComponent<RectTransform>();
if (hOffRect) hOffRect.sizeDelta = new Vector2(60, 31);
hOffRect.anchoredPosition = new Vector2(30f, 0f);
GameObject activeGroupGo = new("ActiveGroup");
activeGroupGo.transform.SetParent(toggleBox.transform, false);
RectTransform gRect = activeGroupGo.AddComponent<RectTransform>();
gRect.sizeDelta = new Vector2(60f, 31f);
GameObject oGlow = new("OrangeGlow");
oGlow.transform.SetParent(activeGroupGo.transform, false);
RectTransform oRect = oGlow.AddComponent<RectTransform>();
oRect.sizeDelta = new Vector2(64f, 35f);
oGlow.AddComponent<Image>().color = repoOrange;
GameObject body = new("BlueBody");
body.transform.SetParent(activeGroupGo.transform, false);
RectTransform bodyRect = body.AddComponent<RectTransform>();
bodyRect.sizeDelta = new Vector2(60f, 31f);
body.AddComponent<Image>().color = repoBlueActive;
TextMeshProUGUI onTxt = CreateTextElement("ON", "ON", 18, new Vector2(-30f, 0f), toggleBox.transform, Color.white, TextAlignmentOptions.Center, new Vector2(50f, 35f), -2f);
TextMeshProUGUI offTxt = CreateTextElement("OFF", "OFF", 18, new Vector2(30f, 0f), toggleBox.transform, Color.white, TextAlignmentOptions.Center, new Vector2(50f, 35f), -2f);
RepoRowHandler handler = row.AddComponent<RepoRowHandler>();
handler.Setup(b, gRect, oRect, onTxt, offTxt, getter, setter, hOn, hOff);
// The hitboxes are nearly transparent at alpha 0.01. RepoRowHandler tests their rects for hover.
CreateHitbox("Hit_ON", new Vector2(-30f, 0f), new Vector2(60f, 31f), toggleBox.transform, true, handler, new Color(0f, 1f, 0f, 0.01f));
CreateHitbox("Hit_OFF", new Vector2(30f, 0f), new Vector2(60f, 31f), toggleBox.transform, false, handler, new Color(1f, 0f, 0f, 0.01f));
}
/// <summary>
/// Creates one hitbox and registers its rect with the handler as the ON or OFF target, according to
/// val.
/// </summary>
private static void CreateHitbox(string name, Vector2 pos, Vector2 size, Transform parent, bool val, RepoRowHandler handler, Color debugColor)
{
GameObject hObj = new(name);
hObj.transform.SetParent(parent, false);
RectTransform rt = hObj.AddComponent<RectTransform>();
rt.sizeDelta = size;
rt.anchoredPosition = pos;
Image img = hObj.AddComponent<Image>();
img.color = debugColor;
img.raycastTarget = true;
RepoButton rb = hObj.AddComponent<RepoButton>();
rb.targetValue = val;
if (val) handler.SetOnTarget(rt);
else handler.SetOffTarget(rt);
}
/// <summary>
/// Creates a text object that ignores raycasts. yOffset shifts it vertically on top of pos.
/// </summary>
private static TextMeshProUGUI CreateTextElement(string name, string content, int size, Vector2 pos, Transform parent, Color color, TextAlignmentOptions align, Vector2 boxSize, float yOffset = 0f)
{
GameObject go = new(name);
go.transform.SetParent(parent, false);
TextMeshProUGUI txt = go.AddComponent<TextMeshProUGUI>();
if (nativeFont != null) txt.font = nativeFont;
txt.text = content;
txt.fontSize = size;
txt.color = color;
txt.alignment = align;
txt.rectTransform.anchoredPosition = new Vector2(pos.x, pos.y + yOffset);
txt.rectTransform.sizeDelta = boxSize;
txt.raycastTarget = false;
return txt;
}
}
