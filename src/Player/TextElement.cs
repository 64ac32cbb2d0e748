/*
 * Lays out one cell of the vertical story scroll for a Node. SetTextElement sizes the avatar
 * sprite and font from the current screen and font setting, measures the text, then sizes and
 * anchors the text box, sprite and whole cell by the node's location and type. While the component
 * is enabled, a screen flip or a FONT slider change reruns SetTextElement with the stored Node, so
 * SetTextElement must have run once before either event arrives. HighlightWord rewrites the shown
 * text for karaoke, OnPress and OnRelease swap the frame sprite and text colour, and Click routes
 * a tap by node type. Laying out an Illustration node also records gallery and book unlocks in
 * save files.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Audio;
using Data;
using Firebase.Analytics;
using MenuSystem;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Cell in vertical scroll of the text.
    /// </summary>
    public class TextElement : MonoBehaviour
    {
        /// <summary>
        /// Refreshed at every SetTextElement, so later widths follow the screen at the last layout,
        /// not only the screen at start.
        /// </summary>
        private float screen_width; // Screen width from start of app
        public TextMeshProUGUI text; // Contains all text

        public Image sprite; //Left or Right of screen

        public Image frame; //Whole background

        public RectTransform textBox; //Box containing text

        public RectTransform elementTransform;
        public RectTransform spriteTransform;

        /// <summary>
        /// Backing field of Node, set by SetTextElement or the property; the handlers below read it
        /// and assume it is not null.
        /// </summary>
        private Node node;
        public TextElementIcon icon;
        /// <summary>
        /// Opening rich-text colour tag built once in Awake from highlightedColor; HighlightWord
        /// wraps each highlighted word in it.
        /// </summary>
        string colorTag;
        [SerializeField]
        KaraokeHighlighter highlighter;
        /// <summary>
        /// Height computed for Illustration nodes, reused later in the same SetTextElement call to
        /// make the sprite square.
        /// </summary>
        float illustrationHeight;


        /// <summary>
        /// These spacing values are recomputed from the short screen side in each SetTextElement;
        /// the literals only hold before the first layout.
        /// </summary>
        int SPRITE_OFFSET = 20; //Relative from anchored corners
        int SPRITE_SPACING = 20; // Relative from text box

        int textBoxOffsetLeft = 20; //Relative from anchored corners
        int textBoxOffsetRight = 60; //Relative from anchored corners

        /// <summary>
        /// Fraction of the short screen side used as inner padding of the text box (toAccount in
        /// SetTextElement).
        /// </summary>
        float borderSize = 0.1f;

        float defaultFontSize = 25;

        /// <summary>
        /// Bounds of the font multiplier: RescaleFont maps the saved font slider value onto the
        /// range 0.8 to 1.2.
        /// </summary>
        float minFontSettings = 4f / 5f;
        float maxFontSettings = 6f / 5f;

        [SerializeField]
        Color highlightedColor = Color.green;

        public TMP_FontAsset plain;
        public TMP_FontAsset outline;
        /// <summary>
        /// Running ResumeAndSkip coroutine, kept so that a second tap while paused can stop it
        /// before starting another.
        /// </summary>
        Coroutine resumeRoutine;


        /// <summary>
        /// Get the width of view port (at the start of game)
        /// </summary>
        void Awake()
        {
            screen_width = Screen.width;
            // For example, Color.green gives "00FF00FF", so the tag becomes "<color=#00FF00FF>".
            string hex = ColorUtility.ToHtmlStringRGBA(highlightedColor);
            colorTag = "<color=#" + hex + ">";
        }

        /// <summary>
        /// Subscribe to a few events.
        /// </summary>
        private void OnEnable()
        {
            EventManager.StartListening("OnScreenFlip", Rescale);
            EventManager.onSliderValueChange.AddListener(OnSettingsChange);
        }

        /// <summary>
        /// Unsubscribe.
        /// </summary>
        private void OnDisable()
        {
            EventManager.StopListening("OnScreenFlip", Rescale);
            EventManager.onSliderValueChange.RemoveListener(OnSettingsChange);
        }
        /// <summary>
        /// On change of the settings
        /// </summary>
        /// <param name="sliderType"></param>
        /// <param name="val"></param>
        void OnSettingsChange(SliderType sliderType, float val)
        {
            if (sliderType == SliderType.FONT)
            {
                Rescale();
            }
        }

        /// <summary>
        /// When device is flipped or settings changed, rescale
        /// </summary>
        void Rescale()
        {
            // Runs the full layout again with the stored node, because a change in font size or
            // orientation alters every measured size.
            SetTextElement(Node);
        }

        /// <summary>
        /// Rescale the font to current saved settings.
        /// </summary>
        void RescaleFont()
        {
            // Example: default 25, resolutionScale 1 and slider 0.5 give Lerp(0.8, 1.2, 0.5) =
            // 1.0, so 25 points; slider 0 gives 20 and slider 1 gives 30. Mathf.Lerp clamps the
            // slider value to 0..1.
            text.fontSize = defaultFontSize * FontScaler.resolutionScale * Mathf.Lerp(minFontSettings, maxFontSettings, FontScaler.fontSizeSettings);
        }

        /// <summary>
        /// Highlight a word in karaoke mode using index of the word. (Replace current text)
        /// </summary>
        /// <param name="wordIndex"></param>
        public void HighlightWord(int[] wordIndex)
        {
            // Each entry of wordIndex must be a valid index into Node.words; the matching replace
            // entry is that word wrapped in the highlight colour.
            string[] replace = new string[wordIndex.Length];
            for (int i = 0; i < replace.Length; i++)
            {
                replace[i] = colorTag + Node.words[wordIndex[i]].word + "</color>";
            }

            // Replacement always starts from the raw Node.content, so the previous highlight is
            // dropped rather than stacked.
            string replaced = StringReplacer.ReplaceNthWord(Node.content, wordIndex, replace);
            // Dialogue and end-of-chapter nodes get the character name as a larger bold header
            // line above the text; choices are centred and bold; anything else is shown as is.
            if (Node.showCharactername && (Node.nodeType == NodeType.Dialogue || Node.nodeType == NodeType.EndOfChapter))
            {
                text.text = "<size=120%><font=\"HennyPenny-Regular SDF\"><b>" + Node.characterName + "</size></font></b>\n" + replaced;
            }
            else
            {
                if (Node.nodeType == NodeType.Choice)
                {
                    text.text = "<align=center><b>" + replaced + "</b></align>";
                }
                else
                {
                    text.text = replaced;
                }
            }
        }

        /// <summary>
        /// Resize character sprite to node settings
        /// </summary>
        /// <param name="node"></param>
        private void RescaleIcon(Node node)
        {
            // With no avatar the sprite rect shrinks to 1x1, so it adds almost nothing to the text
            // box width and cell height computed later.
            if (node.avatar == null)
            {
                spriteTransform.sizeDelta = new Vector2(1, 1);
                return;
            }
            // Keeps the texture's aspect ratio, with width as a fraction (spriteSize) of the short
            // screen side. Example: a 200x400 texture with spriteSize 0.2 on a 1080x1920 screen
            // gives 216 wide and 432 high.
            float heightRatio = ((float)node.avatar.texture.height / node.avatar.texture.width);
            float spriteWidth = node.spriteSize * Mathf.Min(Screen.width, Screen.height);
            float spriteHeight = spriteWidth * heightRatio;
            spriteTransform.sizeDelta = new Vector2(spriteWidth, spriteHeight);
        }

        /// <summary>
        /// Rescale and set node
        /// </summary>
        /// <param name="node"></param>
        public void SetTextElement(Node node)
        {
            // toAccount is the padding: 10 percent of the smallest of screen width, screen height
            // and Scaler.PCWidth, e.g. 108 on a 1080x1920 screen when PCWidth is larger.
            float toAccount = Mathf.Min(new float[] { Screen.width, Screen.height, Scaler.PCWidth });
            toAccount *= borderSize;

            // On a 1080x1920 screen this gives an offset and spacing of 43 (43.2 rounded) and a
            // right offset of 59 (59.4 rounded).
            SPRITE_OFFSET = Mathf.RoundToInt(Mathf.Min(Screen.width, Screen.height) * 0.04f);
            SPRITE_SPACING = Mathf.RoundToInt(Mathf.Min(Screen.width, Screen.height) * 0.04f);

            textBoxOffsetLeft = SPRITE_SPACING;
            textBoxOffsetRight = Mathf.RoundToInt(Mathf.Min(Screen.width, Screen.height) * 0.055f);

            highlighter.SetUp(node, this);
            // Setup
            screen_width = Screen.width;
            sprite.sprite = node.avatar;


            // The icon must be sized before any CalculateTextBoxWidth call, because for Left and
            // Right that call subtracts the sprite width. The font size must be set before
            // preferredHeight is read.
            RescaleIcon(node);
            RescaleFont();

            Node = node;
            icon.Node = node;
            // Choice and EndOfBook text uses the outline font asset; every other type uses the
            // plain one.
            text.font = (node.nodeType == NodeType.Choice || node.nodeType == NodeType.EndOfBook) ? outline : plain;

            // The box height of 100 is provisional; the location switch below replaces it once the
            // text has been measured.
            textBox.sizeDelta = new Vector2(CalculateTextBoxWidth(node.location, node.nodeType), 100);
            // The text rect is narrower than the box by the padding and has height 1, so
            // preferredHeight, read after the content is assigned, reflects wrapping at this
            // width.
            text.rectTransform.sizeDelta = new Vector2(CalculateTextBoxWidth(node.location, node.nodeType) - toAccount, 1);
            text.color = node.color;
            text.text = NodeElement.GetContent(node);

            // Once content is assigned, the rect height becomes the measured height of the wrapped
            // text.
            text.rectTransform.sizeDelta = new Vector2(text.rectTransform.sizeDelta.x, text.preferredHeight);
            // fittedHeight adds the padding once; the anchored offsets below split it between top
            // and bottom.
            float fittedHeight = text.preferredHeight + toAccount;

            //Fit text in box
            if (node.nodeType == NodeType.Choice)
            {
                // Choice text is centred both ways inside its box.
                text.rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
                text.rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
                text.rectTransform.pivot = new Vector2(0.5f, 0.5f);
                text.alignment = TextAlignmentOptions.Center;
                text.rectTransform.anchoredPosition = new Vector2(0, 0);
            }
            else
            {
                // Fit text in top
                text.rectTransform.anchorMin = new Vector2(0.5f, 1);
                // Other text hangs from the top centre. With a character-name header, the top gap
                // shrinks from half the padding to 35 percent of it.
                text.rectTransform.anchorMax = new Vector2(0.5f, 1);
                text.rectTransform.pivot = new Vector2(0.5f, 1);
                text.alignment = TextAlignmentOptions.TopLeft;
                if (node.showCharactername)
                {
                    text.rectTransform.anchoredPosition = new Vector2(0, -toAccount * 0.35f);
                }
                else
                {
                    text.rectTransform.anchoredPosition = new Vector2(0, -toAccount * 0.5f);
                }
            }

            // A null frame keeps whatever frame sprite the cell already showed.
            if (node.frame != null)
            {
                frame.sprite = node.frame;
            }

            // Middle cells are as tall as the text; Left and Right cells are as tall as the larger
            // of sprite and text.
            if (node.location == CharacterLocation.Middle)
            {
                elementTransform.sizeDelta = new Vector2(screen_width, fittedHeight);
            }
            else
            {
                elementTransform.sizeDelta = new Vector2(screen_width, Mathf.Max(spriteTransform.sizeDelta.y, fittedHeight));
            }


            // Image cells take the sprite height and Illustration cells the height from
            // GetIllustrationHeight; both override the height just set.
            if (node.nodeType == NodeType.Image)
            {
                elementTransform.sizeDelta = new Vector2(screen_width, spriteTransform.sizeDelta.y);
            }
            else if (node.nodeType == NodeType.Illustration)
            {
                illustrationHeight = TextElementUtility.GetIllustrationHeight(text.fontSize);
                elementTransform.sizeDelta = new Vector2(screen_width, illustrationHeight);
            }


            // Position to left, middle or right
            TextElementUtility.Realign(textBox, node.location);

            // Position sprite to text box
            spriteTransform.anchorMax = textBox.anchorMax;
            spriteTransform.anchorMin = textBox.anchorMin;
            // Middle centres the sprite on its own pivot; Left and Right share the box's edge
            // pivot, so both offsets count from the same screen edge.
            spriteTransform.pivot = node.location == CharacterLocation.Middle ? new Vector2(0.5f, 0.5f) : textBox.pivot;



            // Example for Left on a 1080-wide screen with a 216-wide sprite: sprite at x 43, box
            // at 216 + 43 + 43 = 302, box width 1080 - 59 - 43 - 216 - 43 = 719. Right mirrors
            // this with negative offsets from the right edge.
            switch (node.location)
            {
                case CharacterLocation.Middle:
                    // The sprite is centred horizontally. It is only visible for Image and
                    // Illustration nodes; for text nodes it is made transparent but keeps its
                    // size.
                    spriteTransform.anchoredPosition = new Vector2(screen_width * 0.5f, 0);
                    textBox.sizeDelta = new Vector2(CalculateTextBoxWidth(node.location, node.nodeType), fittedHeight);
                    textBox.anchoredPosition = new Vector2(textBoxOffsetLeft, 0);
                    if (node.nodeType == NodeType.Image || node.nodeType == NodeType.Illustration)
                    {
                        sprite.color = Color.white;
                    }
                    else
                    {

                        sprite.color = Color.clear;
                    }
                    break;
                case CharacterLocation.Left:
                    spriteTransform.anchoredPosition = new Vector2(textBoxOffsetLeft, 0);
                    textBox.sizeDelta = new Vector2(CalculateTextBoxWidth(node.location, node.nodeType), Mathf.Max(spriteTransform.sizeDelta.y, fittedHeight));
                    textBox.anchoredPosition = new Vector2(spriteTransform.sizeDelta.x + SPRITE_SPACING + textBoxOffsetLeft, 0);
                    sprite.color = Color.white;
                    break;
                case CharacterLocation.Right:
                    spriteTransform.anchoredPosition = new Vector2(-textBoxOffsetRight, 0);
                    textBox.sizeDelta = new Vector2(CalculateTextBoxWidth(node.location, node.nodeType), Mathf.Max(spriteTransform.sizeDelta.y, fittedHeight));
                    textBox.anchoredPosition = new Vector2(-spriteTransform.sizeDelta.x - SPRITE_SPACING - textBoxOffsetRight, 0);
                    sprite.color = Color.white;
                    break;
            }

            // With the left-edge anchor that Realign sets for Middle and Left, a centre pivot at
            // half the screen width centres the box; the text also sits lower, at 75 percent of
            // the padding.
            if (node.nodeType == NodeType.EndOfBook)
            {
                textBox.pivot = new Vector2(0.5f, 0.5f);
                textBox.anchoredPosition = new Vector2(screen_width * 0.5f, 0);
                text.rectTransform.anchoredPosition = new Vector2(0, -toAccount * 0.75f);
            }

            // Choice height is top padding plus text plus bottom padding, with half of toAccount
            // on each side.
            if (node.nodeType == NodeType.Choice)
            {
                //Alignment in general, [top-text-bot]
                textBox.sizeDelta = new Vector2(textBox.sizeDelta.x, toAccount * 0.5f + toAccount * 0.5f + text.preferredHeight);
            }

            // Illustration: a square sprite of illustrationHeight and a box 15 percent larger,
            // anchored at the centre and nudged slightly left and down. For example, a 972 sprite
            // gives a 1117.8 box offset by about -8.7 and -10.9.
            if (node.nodeType == NodeType.Illustration)
            {
                textBox.pivot = new Vector2(0.5f, 0.5f);
                textBox.anchorMax = textBox.pivot;
                textBox.anchorMin = textBox.pivot;
                spriteTransform.sizeDelta = new Vector2(illustrationHeight, illustrationHeight);
                textBox.sizeDelta = spriteTransform.sizeDelta * 1.15f;
                textBox.anchoredPosition = new Vector2((-0.5f / 64f) * textBox.sizeDelta.x, (-0.625f / 64f) * textBox.sizeDelta.y);

                // The cell height follows the enlarged box.
                elementTransform.sizeDelta = new Vector2(screen_width, textBox.sizeDelta.y);

                // SaveImage runs on every layout of an illustration, rescales included; its
                // Contains checks keep entries from being added twice.
                SaveImage();
            }

        }

        /// <summary>
        /// Save the currently loaded illustration.
        /// </summary>
        private void SaveImage()
        {
            // A missing gallery save is replaced by a fresh one, so the first unlock is still
            // recorded.
            GallerySave save = SaveLoadManager.LoadGame<GallerySave>(GalleryManager.saveFileName);
            if (save == null)
            {
                save = new GallerySave();
            }
            // The analytics event fires only the first time this image id is added.
            if (!ArrayUtility.Contains(save.unlocked, node.unlockImageId))
            {
                save.unlocked = ArrayUtility.Add(save.unlocked, node.unlockImageId);
                FirebaseAnalytics.LogEvent("Ending_Event", "Reached", PlayerManager.GetChapter(PlayerManager.instance.readingProgress.chapterId).name);
            }
            // The rating request is not tied to a new unlock. It fires on every call while
            // askedToRate is false and the current chapter has askRating set.
            if (!Settings.askedToRate)
            {
                if (PlayerManager.GetChapter(PlayerManager.instance.readingProgress.chapterId).askRating)
                {
                    EventManager.TriggerEvent("AskRating");
                }
            }

            // Each book in booksToUnlock is unlocked once, when this image id is among its
            // unlockIds. Each new unlock shows a pop-up, plays the achievement sound and writes
            // the "unlocked" file at once.
            if (PlayerManager.Book.booksToUnlock != null)
            {
                UnlockContentFile unlockFile = SaveLoadManager.LoadGame<UnlockContentFile>("unlocked");
                if (unlockFile == null)
                {
                    unlockFile = new UnlockContentFile();
                }

                for (int i = 0; i < PlayerManager.Book.booksToUnlock.Length; i++)
                {
                    if (!ArrayUtility.Contains(unlockFile.booksUnlocked, PlayerManager.Book.booksToUnlock[i].unlockedBookName))
                    {
                        if (ArrayUtility.Contains(PlayerManager.Book.booksToUnlock[i].unlockIds, node.unlockImageId))
                        {
                            EventManager.TriggerEvent("UnlockPopUp");
                            EventManager.soundEvent.Invoke("Achievement", VolumeType.SFX);
                            unlockFile.booksUnlocked = ArrayUtility.Add(unlockFile.booksUnlocked, PlayerManager.Book.booksToUnlock[i].unlockedBookName);
                            SaveLoadManager.SaveGame(unlockFile, "unlocked");
                        }
                    }
                }
            }



            // The gallery file is written on every call, whether or not anything changed.
            SaveLoadManager.SaveGame(save, GalleryManager.saveFileName);
        }

        /// <summary>
        /// Calculate appropriate textbox sizes.
        /// </summary>
        /// <param name="location"></param>
        /// <param name="nodeType"></param>
        /// <returns></returns>
        private float CalculateTextBoxWidth(CharacterLocation location, NodeType nodeType)
        {
            // Middle subtracts only the two edge offsets, e.g. 1080 - 102 = 978. Left and Right
            // also subtract the sprite width and spacing. Any other location gives width 0.
            switch (location)
            {
                case CharacterLocation.Middle:
                    return screen_width - (textBoxOffsetLeft + textBoxOffsetRight);
                case CharacterLocation.Left:
                    return screen_width - textBoxOffsetRight - SPRITE_SPACING - spriteTransform.sizeDelta.x - textBoxOffsetLeft;
                case CharacterLocation.Right:
                    return screen_width - textBoxOffsetRight - SPRITE_SPACING - spriteTransform.sizeDelta.x - textBoxOffsetLeft;
            }
            return 0f;
        }

        /// <summary>
        /// Change color or frame on release
        /// </summary>
        public void OnRelease()
        {
            // Only EndOfBook, Normal and Choice react; other node types keep their frame and
            // colour. Release restores node.frame and the normal colour.
            switch (Node.nodeType)
            {
                case (NodeType.EndOfBook):
                    frame.sprite = node.frame;
                    text.color = TextElementSettings.storyNormal;
                    break;
                case NodeType.Normal:
                    frame.sprite = node.frame;
                    text.color = TextElementSettings.storyNormal;
                    break;
                case NodeType.Choice:
                    frame.sprite = node.frame;
                    text.color = TextElementSettings.choiceNormal;
                    break;
            }

        }

        /// <summary>
        /// Change color or frame on press
        /// </summary>
        public void OnPress()
        {
            // Press shows node.pressedFrame with the pressed colour, for the same three types as
            // OnRelease.
            switch (Node.nodeType)
            {
                case (NodeType.EndOfBook):
                    frame.sprite = node.pressedFrame;
                    text.color = TextElementSettings.storyPressed;
                    break;
                case NodeType.Normal:
                    frame.sprite = node.pressedFrame;
                    text.color = TextElementSettings.storyPressed;
                    break;
                case NodeType.Choice:
                    frame.sprite = node.pressedFrame;
                    text.color = TextElementSettings.choicePressed;
                    break;
            }
        }

        public Node Node { get => node; set => node = value; }

        /// <summary>
        /// Go to another node or the next node.
        /// </summary>
        public void Click()
        {
            // A Normal tap goes to the node's id, first running ResumeAndSkip if the game is
            // paused. A Choice tap hands the id to MakeChoice, an EndOfBook tap goes back in the
            // menu, and other types do nothing.
            switch (Node.nodeType)
            {
                case (NodeType.Normal):
                    if (Settings.isPaused)
                    {
                        // Stopping the earlier coroutine keeps repeated taps during the wait from
                        // scheduling more than one jump.
                        if (resumeRoutine != null)
                        {
                            StopCoroutine(resumeRoutine);
                        }

                        resumeRoutine = StartCoroutine(ResumeAndSkip());
                    }
                    else
                    {
                        EventManager.goToIdEvent.Invoke(Node.id, GoToNodeCaller.TextElement);
                        PlayerManager.instance.PlaySound();
                    }

                    break;
                case NodeType.Choice:
                    PlayerManager.instance.MakeChoice(Node.id);
                    break;
                case NodeType.EndOfBook:
                    MenuManager.Back();
                    break;
            }
        }

        /// <summary>
        /// Apply filters.
        /// </summary>
        /// <returns></returns>
        IEnumerator ResumeAndSkip()
        {
            // Invokes onMatrix with 0.7 and waits the same 0.7 seconds, so the jump to the node
            // comes after that delay.
            EventManager.onMatrix.Invoke(0.7f);
            yield return new WaitForSeconds(0.7f);
            EventManager.goToIdEvent.Invoke(Node.id, GoToNodeCaller.TextElement);
        }

        /// <summary>
        /// Call event to display node.avatar using animation.sprite
        /// </summary>
        public void DisplayEnding()
        {
            // Passes the cell's world position, sprite size and avatar to galleryEvent listeners.
            EventManager.galleryEvent.Invoke(transform.position, spriteTransform.sizeDelta, node.avatar);
        }

        /// <summary>
        /// Return min and max from element
        /// </summary>
        public float MinPos()
        {
            // GetWorldCorners fills the four corners in world space; the lowest y is the bottom of
            // the cell.
            Vector3[] vector3s = new Vector3[4];
            elementTransform.GetWorldCorners(vector3s);
            return Mathf.Min(new float[] { vector3s[0].y, vector3s[1].y, vector3s[2].y, vector3s[3].y });
        }
        public float MaxPos()
        {
            // From the same four world corners, the highest y is the top of the cell.
            Vector3[] vector3s = new Vector3[4];
            elementTransform.GetWorldCorners(vector3s);
            return Mathf.Max(new float[] { vector3s[0].y, vector3s[1].y, vector3s[2].y, vector3s[3].y });
        }

        public float CurPos()
        {
            // Unlike MinPos and MaxPos, this returns the local anchored y, not a world value.
            return elementTransform.anchoredPosition.y;
        }
    }
}
