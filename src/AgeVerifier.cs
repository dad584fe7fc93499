/*
 * Asks a random addition or subtraction question, fills the option buttons with distinct numbers
 * (one of them the answer), and raises the success or failure event for the label clicked. Each
 * enable draws new operands, rebuilds the options and attaches listeners. Each disable clears the
 * options and removes all listeners, so the two must alternate to keep the options matching the
 * buttons.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class AgeVerifier : MonoBehaviour
{
    [Tooltip("Minimum value for first operand")]
    [SerializeField] private Text questionText;
    [Tooltip("List of Option Buttons")]
    [SerializeField] private Button[] optionsButtons;
    [Tooltip("Minimum value for first operand")]
    [SerializeField] private int operand1MinValue;
    [Tooltip("Maximum value for first operand")]
    [SerializeField] private int operand1MaxValue;
    [Tooltip("Minimum value for second operand")]
    [SerializeField] private int operand2MinValue;
    [Tooltip("Maximum value for second operand")]
    [SerializeField] private int operand2MaxValue;
    [Tooltip("Options will be in range of [Answer - optionsRange, Answer + optionsRange]")]
    [SerializeField] private int optionsRange = 10;

    public UnityEvent OnAgeVerificationSuccessfulEvent;
    public UnityEvent OnAgeVerificationUnsuccessfulEvent;

    private List<Text> optionsTexts;
    private List<int> options;
    private int operand1;
    private int operand2;
    private char opr;
    private int answer;

    private void Awake()
    {
        optionsTexts = new List<Text>();
        foreach(var btn in optionsButtons)
        {
            optionsTexts.Add(btn.GetComponentInChildren<Text>());
        }
        options = new List<int>();
    }

    private void OnEnable()
    {
        InitializeValues();
        InitializeOptions();
        Display();
    }

    private void InitializeValues()
    {
        // The integer overload of Random.Range excludes its upper bound, hence the +1 so the
        // maximum can be drawn.
        operand1 = UnityEngine.Random.Range(operand1MinValue, operand1MaxValue + 1);
        operand2 = UnityEngine.Random.Range(operand2MinValue, operand2MaxValue + 1);
        // A negative second operand is shown as subtraction of its absolute value: 7 and -3
        // display as "7 - 3" with answer 4.
        opr = (operand2 >= 0) ? '+' : '-';
        answer = operand1 + operand2;
    }

    private void InitializeOptions()
    {
        int answerIndex = UnityEngine.Random.Range(0, optionsButtons.Length);

        for(int i = 0; i < optionsTexts.Count; i++)
        {
            // The answer lands exactly once: if a distractor drawn for an earlier slot already
            // equals it, this slot gets another distractor instead.
            if (i == answerIndex && !options.Contains(answer))
            {
                options.Add(answer);
            }
            else
            {
                int option;
                do
                {
                    // With answer 12 and range 10, values come from 2 to 22, and the loop redraws
                    // until the value is new, so all options differ.
                    option = UnityEngine.Random.Range(answer - optionsRange, answer + optionsRange + 1);
                }
                while (options.Contains(option));
                
                options.Add(option);
            }

            // Copy of i so each listener reads its own label rather than the loop's final value.
            int index = i;
            optionsButtons[i].onClick.AddListener(() => OnButtonClicked(optionsTexts[index]));
        }
    }

    private void Display()
    {
        string question = string.Format("{0} {1} {2}", operand1, opr, Mathf.Abs(operand2));
        questionText.text = question;

        for (int i = 0; i < optionsTexts.Count; i++)
        {
            optionsTexts[i].text = options[i].ToString();
        }
    }

    private void OnDisable()
    {
        options.Clear();
        foreach(var btn in optionsButtons)
        {
            btn.onClick.RemoveAllListeners();
        }
    }

    public void OnButtonClicked(Text text)
    {
        // The choice is read back from the clicked button's label text, not from the options list.
        int answer_no = Convert.ToInt32(text.text);

        if (answer_no == answer)
        {
            OnAgeVerificationSuccessfulEvent.Invoke();
        }
        else
        {
            OnAgeVerificationUnsuccessfulEvent.Invoke();
        }

    }
}
