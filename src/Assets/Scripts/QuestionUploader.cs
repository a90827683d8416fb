/*
 * Activates and initialises the database on Start, then uploads questionSet each time
 * uploadNextFrame is set. The flag is cleared before the upload so each request fires only once.
 */
using UnityEngine;

public class QuestionUploader : MonoBehaviour
{
    public DatabaseAccessor database;
    public SessionSettings questionSet;


    private void Start()
    {
        EnableDatabase();
    }

    private void EnableDatabase()
    {
        database.gameObject.SetActive(true);
        database.Init();
    }

    public bool uploadNextFrame = false;
    private void Update()
    {
        if (uploadNextFrame)
        {
            uploadNextFrame = false;
            database.UploadQuestionSet(questionSet);
        }
    }
}
