/*
 * A question asked in a dialogue line: three answers, which one is correct, and the replies that
 * PopupText queues after a correct or a wrong pick. Answers are numbered 1 to 3, the same way
 * PopupText.ClickedAnswer receives them from the answer buttons.
 */
public class DialogQuestion
{
    public string Answer1;
    public string Answer2;
    public string Answer3;
    public string ReplyAfterCorrectAnswer;
    public string ReplyAfterWrongAnswer;
    private readonly int CorrectAnswer;

    public DialogQuestion(string answer1, string answer2, string answer3, int correctAnswer, string replyAfterCorrectAnswer, string replyAfterWrongAnswer)
    {
        Answer1 = answer1;
        Answer2 = answer2;
        Answer3 = answer3;
        CorrectAnswer = correctAnswer;
        ReplyAfterCorrectAnswer = replyAfterCorrectAnswer;
        ReplyAfterWrongAnswer = replyAfterWrongAnswer;
    }

    public bool IsCorrectAnswer(int pickedIndex)
    {
        return pickedIndex == CorrectAnswer;
    }
}
