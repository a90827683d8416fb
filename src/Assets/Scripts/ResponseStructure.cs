/*
 * Serializable wrapper around a list of question responses that starts empty.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ResponseStruct
{
  public List<QuestionResponse> responses;
  
  public ResponseStruct()
  {
    responses = new List<QuestionResponse>();
  }

}
