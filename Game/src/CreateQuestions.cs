/*
 * Wraps one GridManagerNew instance and exposes one method per game type. Each method passes the
 * level and count to the matching generator method and returns the questions list of the result it
 * gets back. Every call goes to the same generator object, which is created once with the
 * component. RPS, HappyGlasses and TrueColor pass only a count. WhiteBlock also passes col. The
 * fruit variant returns a single question instead of a list.
 */
using UnityEngine;
using System.Collections.Generic;

//创建题目类
public class CreateQuestions : MonoBehaviour {
    /// <summary>
    /// Created along with the component and shared by every wrapper below; no method creates its
    /// own generator.
    /// </summary>
    private readonly GridManagerNew gridManager = new GridManagerNew();
    private List<GridManagerNew.Question> questions = new List<GridManagerNew.Question>();

    //获取比大小题目
    public List<GridManagerNew.Question> randomQuestions(int level, int questionsCount)
    {
        return gridManager.createQuestions(level, questionsCount).questions;
    }

    //获取数字比较题目
    public List<GridManagerNew.Question> randomQuestionsForNumberCompare(int level, int questionsCount)
    {
        return gridManager.createQuestionsForNumberCompare(level, questionsCount).questions;
    }

    /// <summary>
    /// Each wrapper from here on has the same shape: the arguments go through unchanged, and the
    /// returned value is the result's questions field.
    /// </summary>
    public List<GridManagerNew.Question> randomQuestionsForRotate(int level, int questionsCount)
    {
        return gridManager.createQuestionsForRotate(level, questionsCount).questions;
    }

    public List<GridManagerNew.Question> randomQuestionsForRotate3D(int level, int questionsCount)
    {
        return gridManager.createQuestionsForRotate3D(level, questionsCount).questions;
    }

    public List<GridManagerNew.Question> randomQuestionsForColorCount(int level, int questionsCount)
    {
        return gridManager.createQuestionsForColorCount(level, questionsCount).questions;
    }

    public List<GridManagerNew.Question> randomQuestionsForNumberOrder(int level, int questionsCount)
    {
        return gridManager.createQuestionsForNumberOrder(level, questionsCount).questions;
    }

    public List<GridManagerNew.Question> randomQuestionsForRPS(int questionsCount)
    {
        // No level goes to this generator; the only argument is the count.
        return gridManager.createQuestionsForRPS(questionsCount).questions;
    }

    public List<GridManagerNew.Question> randomQuestionsForArithmetic(int level, int questionsCount)
    {
        // The generator method called here is createQuestionsForArtithmetic, spelled as it is.
        return gridManager.createQuestionsForArtithmetic(level, questionsCount).questions;
    }

    public List<GridManagerNew.Question> randomQuestionsForClickAddition(int level, int questionsCount)
    {
        return gridManager.createQuestionForClickAddition(level, questionsCount).questions;
    }

    /// <summary>
    /// As with RPS, only the count is passed on.
    /// </summary>
    public List<GridManagerNew.Question> randomQuestionsForHappyGlasses(int questionsCount)
    {
        return gridManager.createQuestionForHappyGlasses(questionsCount).questions;
    }

    public List<GridManagerNew.Question> randomQuestionsForEasyCalculate(int level, int questionsCount)
    {
        return gridManager.createQuestionForEasyCalculate(level, questionsCount).questions;
    }

    public List<GridManagerNew.Question> randomQuestionsForEquationCompare(int level, int questionsCount)
    {
        return gridManager.createQuestionForEquationCompare(level, questionsCount).questions;
    }

    /// <summary>
    /// Only the count is passed; callers such as the colour game request a fixed number of
    /// questions.
    /// </summary>
    public List<GridManagerNew.Question> randomQuestionsForTrueColor(int questionsCount)
    {
        return gridManager.createQuestionForTrueColor(questionsCount).questions;
    }

    public List<GridManagerNew.Question> randomQuestionsForWhiteBlock(int level, int questionsCount, int col)
    {
        // col goes through as the third argument, after level and count.
        return gridManager.createQuestionForWhiteBlock(level, questionsCount, col).questions;
    }

    public List<GridManagerNew.Question> randomQuestionsForTrafficLight(int level, int questionsCount)
    {
        return gridManager.createQuestionForTrafficLight(level, questionsCount).questions;
    }

    public List<GridManagerNew.Question> randomQuestionsForKite(int level, int questionsCount)
    {
        return gridManager.createQuestionForKite(level, questionsCount).questions;
    }

    public List<GridManagerNew.Question> randomQuestionsForRotateBall(int level, int questionsCount)
    {
        return gridManager.createQuestionForRotateBall(level, questionsCount).questions;
    }

    public List<GridManagerNew.Question> randomQuestionsForShootArrow(int level, int questionsCount)
    {
        return gridManager.createQuestionForShootArrow(level, questionsCount).questions;
    }

    public List<GridManagerNew.Question> randomQuestionsForAquaria(int level, int questionsCount)
    {
        return gridManager.createQuestionForAquaria(level, questionsCount).questions;
    }

    public List<GridManagerNew.Question> randomQuestionsForBomb(int level, int questionsCount)
    {
        return gridManager.createQuestionForBomb(level, questionsCount).questions;
    }

    public List<GridManagerNew.Question> randomQuestionsForNomCat(int level, int questionsCount)
    {
        return gridManager.createQuestionForNomCat(level, questionsCount).questions;
    }

    public List<GridManagerNew.Question> randomQuestionsForOneBack(int level, int questionsCount)
    {
        return gridManager.createQuestionForOneBack(level, questionsCount).questions;
    }

    public List<GridManagerNew.Question> randomQuestionsForUniqueSymbols(int level, int questionsCount)
    {
        return gridManager.createQuestionForUniqueSymbols(level, questionsCount).questions;
    }

    /// <summary>
    /// The fruit game reads one question whose data2 holds all its pictures.
    /// </summary>
    public GridManagerNew.Question randomQuestionsForFruit(int level, int questionsCount)
    {
        // Takes element 0 of the generated list, so the List indexer throws if the generator
        // returns no questions. questionsCount only reaches the generator and does not limit what
        // is returned.
        return gridManager.createQuestionForFruit(level, questionsCount).questions[0];
    }
}
