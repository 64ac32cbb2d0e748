/*
 * Parental gate that asks a small arithmetic question and reports the result. SetActive either
 * opens the gate menu with a new question or goes back out of it, storing which feature asked. The
 * chosen ParentalGateButton raises parentalGateEvent; this class logs that event, and listeners
 * such as the more-games opener act on it. The first instance becomes the static singleton, and
 * the static methods need it to exist.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System.Linq;
using System;
using MenuSystem;
using System.Text;
using Firebase.Analytics;
using UnityEngine.SceneManagement;

public class ParentalGateManager : MonoBehaviour
{
    // Singleton
    public static ParentalGateManager instance;
    // Buttons
    [SerializeField]
    private ParentalGateButton[] answers;
    // others
    private int numVar = 2;
    private ParentalEventType eventType;
    [SerializeField]
    private AudioSource failSource;
    [SerializeField]
    private TextMeshProUGUI text;
    public MenuSystem.Menu parentalGate;

    private enum MathFunction { Plus, Minus };

    private struct Value
    {
        public int value;
        public bool isUsed;

        public Value(int value, bool isUsed) {
            this.value = value;
            this.isUsed = isUsed;
        }
    }

    // Getters and setters
    public ParentalEventType EventType {
        get { return eventType; }
        set { eventType = value; }
    }

    // Internal
    private void Awake() {
        // Later instances neither become the singleton nor subscribe.
        if (instance == null) {
            instance = this;
            InitializeQuestion();
            EventManager.parentalGateEvent.AddListener(OnParentalGateEvent);
        }
    }

    private void OnDestroy() {
        EventManager.parentalGateEvent.RemoveListener(OnParentalGateEvent);
    }

    private void OnParentalGateEvent(bool isAnswer, ParentalEventType eventType) {
        if (!isAnswer) {
            FirebaseAnalytics.LogEvent("Parental_Gate_Event", "Event_Type", eventType.ToString() + " failed");
            // Only failures play the fail sound.
            failSource.Play();

        }
        else {
            FirebaseAnalytics.LogEvent("Parental_Gate_Event", "Event_Type", eventType.ToString() + "success");
        }
    }

    // External 
    public static void SetActive(bool isActive, ParentalEventType eventType) {
        // Set before the branches, so closing the gate or a repeat open also records this event
        // type; the buttons read it when answered.
        instance.EventType = eventType;

        if (isActive) {
            // A gate that is already open keeps its current question.
            if (instance.parentalGate.gameObject.activeSelf)
                return;
            MenuManager.LoadMenu(instance.parentalGate.id, true);
            instance.InitializeQuestion();

        }
        else {
            MenuManager.Back();
        }
    }

    // Event function
    public void Close() {
        SetActive(false, ParentalEventType.Close);
    }

    /// <summary>
    /// Draws numVar values from 0–9 and numVar−1 operators, writes the question, and folds it left
    /// to right into one answer. It then fills the buttons with distinct wrong numbers and puts the
    /// answer in one random slot.
    /// </summary>
    void InitializeQuestion() {
        List<MathFunction> mathFunctions = new List<MathFunction>();
        List<Value> values = new List<Value>();

        // Generate random variables and mathematical functions
        for (int i = 0; i < numVar; i++) {
            values.Add(new Value(UnityEngine.Random.Range(0, 10), false));
        }

        for (int i = 0; i < numVar - 1; i++) {
            mathFunctions.Add((MathFunction)UnityEngine.Random.Range(0, 1));
        }

        // Construct question task
        StringBuilder task = new StringBuilder();
        task.Append("What is ");
        task.Append(values[0].value);
        for (int i = 0; i < numVar - 1; i++) {
            task.Append(" ");
            task.Append(GetFunctionString(mathFunctions[i]));
            task.Append(" ");
            task.Append(values[i + 1].value);
        }
        task.Append(" ?");

        text.text = task.ToString();

        // Init solution
        List<int> stack = new List<int>();

        values.RemoveAll((Value value) => { return value.isUsed; });


        // Left fold: each step stores its result in the next slot and marks the current slot used,
        // e.g. [3,4] with Plus becomes [used,7], which leaves 7.
        for (int i = 0; i < mathFunctions.Count; i++) {
            int sum = 0;
            switch (mathFunctions[i]) {
                case MathFunction.Minus:
                    sum = values[i].value - values[i + 1].value;
                    break;
                case MathFunction.Plus:
                    sum = values[i].value + values[i + 1].value;
                    break;
            }

            values[i] = new Value(0, true);
            values[i + 1] = new Value(sum, false);
        }

        values.RemoveAll((Value value) => { return value.isUsed; });

        int answer = values[0].value;

        List<int> falseAns = new List<int>();
        falseAns.Add(answer);

        // Each wrong value is drawn from 1–20, excluding the answer and every earlier value, then
        // negated half the time; the exclusion list keeps the positive value.
        for (int i = 0; i < answers.Length; i++) {
            answers[i].Val = RandomExceptList(20, falseAns);
            answers[i].IsAnswer = false;
            falseAns.Add(answers[i].Val);


            if (UnityEngine.Random.Range(0, 2) == 0) {
                answers[i].Val *= -1;
            }
        }

        int randSlot = UnityEngine.Random.Range(0, answers.Length);
        // Overwrites one wrong choice with the answer and marks it correct; the other buttons stay
        // false.
        answers[randSlot].Val = answer;
        answers[randSlot].IsAnswer = true;

    }
    /// <summary>
    /// Lists 1..n without the excluded values and picks an index below n − exclude.Count, e.g. n=20
    /// excluding {7} gives 19 items and an index from 0 to 18. If excluded values are repeated or
    /// lie outside 1..n, more items remain than that bound, and the last few are never picked.
    /// </summary>
    public static int RandomExceptList(int n, List<int> exclude) {
        var items = Enumerable.Range(1, n).Where(i => !exclude.Contains(i));

        int index = UnityEngine.Random.Range(0, (n - exclude.Count));
        return items.ElementAt(index);
    }

    string GetFunctionString(MathFunction function) {
        switch (function) {
            case MathFunction.Minus:
                return "-";
            case MathFunction.Plus:
                return "+";

        }
        // An unknown operator gives an empty string.
        return string.Empty;
    }
}
