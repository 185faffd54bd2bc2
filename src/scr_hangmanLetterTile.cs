/*
 * Drives one letter tile of the hangman word. It stores the expected letter and shows typed text
 * with a small hop animation. Once the shown text matches, it recolours and locks itself. Init
 * caches the Image, child Text and tween component once, and the setters call it lazily, so they
 * work even before Start runs. Start also records the resting Y position that the hop returns to.
 */
using UnityEngine;
using UnityEngine.UI;

public class scr_hangmanLetterTile : MonoBehaviour {
    /// <summary>
    /// Selects the hop height in SetText: 5 units for screen-space tiles, 0.01 for world-space
    /// ones.
    /// </summary>
    public Space space;
    public enum Space { SCREEN, WORLD };

    [Header("Sprites")]
    [Tooltip("Sprite of a tile")]
    public Sprite idleTile;
    [Tooltip("Sprite of a tile when it's filled")]
    public Sprite tileGray;

    private Image tileBackground;
    private Text letterText;
    private scr_tweenCanvasElement tweener;

    private string correctLetter;
    private bool locked = false;
    private bool initialized = false;
    private bool isEndOfWord = false;
    private bool isSpecialCharacter = false;

    private float startY;

    // Use this for initialization
    void Start () {
        this.Init();
        // The resting height is read once, after Init, and every hop in SetText returns to it.
        this.startY = this.tweener.RectTransform.anchoredPosition.y;
    }

    public void Init(){
        if(this.initialized) return;
        this.tileBackground = this.GetComponent<Image>();
        this.letterText = this.GetComponentInChildren<Text>();
        this.tweener = this.GetComponent<scr_tweenCanvasElement>();
        this.initialized = true;
    }

    public void ScaleIn(float delay, GameObject startTarget, string startMsg){
        this.tweener.ScaleFrom(Vector3.zero, 0.3f, delay, iTween.EaseType.easeOutBack, startTarget, startMsg);
    }

    public void ScaleIn(float delay){
        this.tweener.ScaleFrom(Vector3.zero, 0.3f, delay, iTween.EaseType.easeOutBack);
    }

    public void SetIsEndOfWord(){
        this.isEndOfWord = true;
    }

    public void SetCorrectCharacter(string character){
        // Stored upper-cased, so SetText matches only the upper-case form, e.g. "A" but not "a".
        this.correctLetter = character.ToUpper();
    }

    public void SetText(string to, bool animate = true){
        if(this.letterText == null){
            this.Init();
        }
        this.letterText.text = to;

        // The hop is skipped while a tween is already running. The second MoveToY starts after a
        // 0.1 s delay, bringing the tile back once the first one ends.
        if(animate && !this.tweener.IsTweening()){
            // Animare text change
            if(this.space == Space.SCREEN) {
                this.tweener.MoveToY(this.startY + 5f, 0.1f, 0f, iTween.EaseType.easeOutSine);
                this.tweener.MoveToY(this.startY, 0.1f, 0.1f, iTween.EaseType.easeOutSine);
            } else {
                this.tweener.MoveToY(this.startY + 0.01f, 0.1f, 0f, iTween.EaseType.easeOutSine);
                this.tweener.MoveToY(this.startY, 0.1f, 0.1f, iTween.EaseType.easeOutSine);
            }
        }

        // The tile locks whenever its text equals the expected letter, and nothing here unlocks it
        // again.
        if(this.correctLetter != null && to == this.correctLetter){
            this.LockTile();
        }
    }

    public bool IsLocked(){
        return this.locked;
    }

    public bool IsSpecialCharacter(){
        return this.isSpecialCharacter;
    }

    public void SetSpecialCharacter(string to){
        // Special characters are shown without the hop and locked at once.
        this.SetText(to, false);
        this.LockTile();
        this.isSpecialCharacter = true;
    }

    public void LockTile(){
        if(this.tileBackground == null){
            this.Init();
        }
        this.tileBackground.sprite = this.tileGray;
        this.tileBackground.color = Color.green;
        this.locked = true;
    }

    public bool HaveText(){
        return this.letterText.text != string.Empty && this.letterText.text != string.Empty;
    }

    public string GetText(bool splitWords = true){
        string output = string.Empty;

        output = this.letterText.text;

        // With splitWords, the last tile of a word appends a space, so concatenated tiles read
        // e.g. "CAT IS".
        if(this.isEndOfWord && splitWords) output += " ";

        return output;
    }

    public char GetCharacter(){
        // An empty tile reports a space character.
        if(this.letterText.text == string.Empty) return ' ';
        return this.letterText.text[0];
    }

    public string GetCorrectLetter(){
        return this.correctLetter;
    }

    public void SetGoldTile(){
        if(this.tileBackground == null){
            this.Init();
        }
        this.tileBackground.sprite = this.tileGray;
        this.tileBackground.color = new Color(1f, 0.76f, 0f);
    }

    public void SetFailedTile(){
        if(this.tileBackground == null){
            this.Init();
        }
        this.tileBackground.sprite = this.tileGray;
        this.tileBackground.color = new Color(0.2f, 0.2f, 0.2f);
    }

    public scr_tweenCanvasElement GetTweener(){
        if(this.tweener == null) this.Init();
        return this.tweener;
    }
}
