/*
 * Fills a panel of question details. Awake finds the question text and four value labels by fixed
 * child names under this object and its Details child. SetQuestionDetails writes the text and
 * prints the question ID, round, page and response count as plain numbers.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class QuestionDetailViewController : MonoBehaviour
{

    TMP_Text questionText;
    Transform details;
    TMP_Text questionID;
    TMP_Text roundID;
    TMP_Text pageID;
    TMP_Text responses;

    void Awake()
    {
        // If a child is renamed, Find returns null and this lookup throws.
        this.questionText = this.transform.Find("Question Text").GetComponent<TMP_Text>();

        this.details = this.transform.Find("Details");
        this.questionID = this.details.Find("Question ID").Find("Value").GetComponent<TMP_Text>();
        this.roundID = this.details.Find("Round ID").Find("Value").GetComponent<TMP_Text>();
        this.pageID = this.details.Find("Page").Find("Value").GetComponent<TMP_Text>();
        this.responses = this.details.Find("Responses").Find("Value").GetComponent<TMP_Text>();
    }

    void Update()
    {

    }

    public void SetQuestionDetails(string _text, int _questionID, int _roundID, int _pageID, int _numResponses) {
        this.questionText.text = _text;
        this.questionID.text = _questionID.ToString();
        this.roundID.text = _roundID.ToString();
        this.pageID.text = _pageID.ToString();
        this.responses.text = _numResponses.ToString();
    }
}
