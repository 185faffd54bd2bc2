/*
 * Shows the end-of-round hangman results. SetUpScore fills in the score, time and word texts,
 * picks one or two digit sprites and hides the panels. StartScoreAnimation then reveals the digits
 * and panels one after another with pop-in scale tweens. SetUpScore sets doubleDigitScore, which
 * tells the coroutine whether to reveal the second digit, so SetUpScore must run first.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class scr_hangmanFinalScore : MonoBehaviour {
    /// <summary>
    /// One decimal place with a literal trailing s, e.g. 3.456 becomes "3.5s".
    /// </summary>
    private const string TIME_FORMAT = "0.0s";

    public SuperTextMesh textScore,
        textAvgTime,
        textFastestTime,
        textSlowestTime,
        textFastestWord,
        textSlowestWord;

    [Space(16)]
    public GameObject objectScore;
    public GameObject objectAvgTime, objectFastestWord, objectSlowestWord;
    [Space(16)]
    public Image
        scoreOne,
        scoreTwo;
    /// <summary>
    /// Digit sprites indexed by value, so entries 0 through 9 are needed.
    /// </summary>
    public Sprite[] numbers;

    private bool doubleDigitScore = false;

    void Start () {

    }

    public void SetUpScore(int score, float avgTime, float fastTime, float slowTime, string fastWord, string slowWord){
        // Main score
        this.textScore.text = score.ToString();

        // Times
        if(score == 0){
            // Hide times
            this.textAvgTime.text = "-";
            this.textFastestTime.text = "-";
            this.textSlowestTime.text = "-";
        } else {
            // Or set them up
            this.textAvgTime.text = avgTime.ToString(TIME_FORMAT);
            this.textFastestTime.text = fastTime.ToString(TIME_FORMAT);
            this.textSlowestTime.text = slowTime.ToString(TIME_FORMAT);
        }

        // Only two digit images exist, so scores above 99 display as 99; the text field above
        // still gets the full value.
        if(score > 99){
            score = 99;
        }
        if(score < 10){
            // One digit only
            RectTransform t = this.scoreOne.GetComponent<RectTransform>();
            var pos = t.anchoredPosition;
            pos.x = 0;
            t.anchoredPosition = pos;

            this.scoreOne.sprite = this.numbers[score];
            this.scoreOne.enabled = true;
            this.doubleDigitScore = false;
        } else {
            // Splits the score into tens and units, e.g. 47 gives one = 4 and two = 7.
            int one = score / 10;
            int two = score % 10;
            this.scoreOne.sprite = this.numbers[one];
            this.scoreTwo.sprite = this.numbers[two];

            this.scoreOne.enabled = true;
            this.scoreTwo.enabled = true;
            this.doubleDigitScore = true;
        }

        // Words
        this.textFastestWord.text = fastWord;
        this.textSlowestWord.text = slowWord;

        // Hide elements
        this.objectScore.SetActive(false);
        this.objectAvgTime.SetActive(false);
        this.objectFastestWord.SetActive(false);
        this.objectSlowestWord.SetActive(false);
        this.scoreOne.gameObject.SetActive(false);
        this.scoreTwo.gameObject.SetActive(false);
    }

    public void StartScoreAnimation(){
        StartCoroutine(this.DoScoring());
    }

    /// <summary>
    /// Each element is activated, then scaled up from zero with an overshoot ease over 0.4 s;
    /// starts are 0.2 s apart, so the pops overlap.
    /// </summary>
    IEnumerator DoScoring(){
        // First digit
        this.scoreOne.gameObject.SetActive(true);
        iTween.ScaleFrom(this.scoreOne.gameObject, iTween.Hash(
            "scale", Vector3.zero,
            "time", 0.4f,
            "easetype", iTween.EaseType.easeOutBack
        ));

        yield return new WaitForSeconds(0.2f);

        // Second digit
        if(this.doubleDigitScore){
            this.scoreTwo.gameObject.SetActive(true);
            iTween.ScaleFrom(this.scoreTwo.gameObject, iTween.Hash(
                "scale", Vector3.zero,
                "time", 0.4f,
                "easetype", iTween.EaseType.easeOutBack
            ));

            yield return new WaitForSeconds(0.2f);
        }

        // Avg time
        this.objectAvgTime.SetActive(true);
        iTween.ScaleFrom(this.objectAvgTime, iTween.Hash(
            "scale", Vector3.zero,
            "time", 0.4f,
            "easetype", iTween.EaseType.easeOutBack
        ));

        yield return new WaitForSeconds(0.2f);

        // Fastest word
        this.objectFastestWord.SetActive(true);
        iTween.ScaleFrom(this.objectFastestWord, iTween.Hash(
            "scale", Vector3.zero,
            "time", 0.4f,
            "easetype", iTween.EaseType.easeOutBack
        ));

        yield return new WaitForSeconds(0.2f);
        
        // Slowest word
        this.objectSlowestWord.SetActive(true);
        iTween.ScaleFrom(this.objectSlowestWord, iTween.Hash(
            "scale", Vector3.zero,
            "time", 0.4f,
            "easetype", iTween.EaseType.easeOutBack
        ));

        // The closing wait lets the last 0.4 s tween finish before the coroutine ends.
        yield return new WaitForSeconds(0.4f);
    }
}
