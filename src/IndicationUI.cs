/*
 * Runs a countdown indicator. Show sets a timer of the given seconds and opens the animator.
 * Update then drains the image fill from 1 to 0 over that time. Once the fill is empty, Update
 * keeps it full and pulses its alpha along a ping-pong curve. Close stops both phases by zeroing
 * the timers.
 */
using UnityEngine;
using UnityEngine.UI;

public class IndicationUI : MonoBehaviour
{
    public Image Indication;
    public float Percents;
    public Animator AnimationController;
    private float _startTimer;
    private float _currentTimer;
    private AnimationCurve _curve;

    private float timer = 0;
    public void Show(float _startTimeInSec)
    {
        Indication.color = Color.white;
        Percents = 1;
        timer = 0;

        _curve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.5f, 0.5f), new Keyframe(1, 0))
        {
            postWrapMode = WrapMode.PingPong
        };
        
        _startTimer = _startTimeInSec;
        AnimationController.SetBool("open", true);
    }

    public void Close()
    {
        _startTimer = 0;
        _currentTimer = 0;
        AnimationController.SetBool("open", false);
    }
    
    private void Update()
    {
        if(_startTimer <= 0) return;
        if (Percents == 0)
        {
            // The curve goes from 1 to 0 over one unit and ping-pongs, so at double speed the
            // alpha fades over 0.5 s and returns over the next 0.5 s.
            _currentTimer += Time.deltaTime * 2;
            
            Indication.fillAmount = 1;
            
            Indication.color = new Color(1,1,1, _curve.Evaluate(_currentTimer));
        }
        else
        {
            _currentTimer += Time.deltaTime;
            // Example: with a 4 s timer, Percents is 1 − 1/4 = 0.75 after 1 s. The clamp makes it
            // exactly 0 at 4 s, which switches Update to the pulse branch.
            Percents = Mathf.Clamp01(1 - (_currentTimer / _startTimer));
            Indication.fillAmount = Percents;   
        }

       
    }
}
