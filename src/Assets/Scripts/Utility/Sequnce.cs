/*
 * Runs a list of ISequnceFunc steps one after another as a coroutine on the MonoBehaviour it was
 * given. After an optional start delay, each step's Execute is called, then the coroutine waits
 * the step's Dur seconds, then calls its Finish. The list is read live, so changes made during a
 * run affect the steps that follow.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Sequnce
{
    private List<ISequnceFunc> ls;
    private MonoBehaviour _rely;

    public Sequnce(MonoBehaviour rely)
    {
        _rely = rely;
        ls = new List<ISequnceFunc>();
    }

    public void Add(ISequnceFunc func)
    {
        ls.Add(func);
    }

    public void Remove(ISequnceFunc func)
    {
        if (ls.Contains(func))
        {
            ls.Remove(func);
        }
    }

    public void Remove(int index)
    {
        if (index < ls.Count)
        {
            ls.RemoveAt(index);
        }
    }

    public void Clear()
    {
        ls.Clear();
    }

    /// <summary>
    /// Each call starts its own coroutine over the same list, so calling it twice runs the steps
    /// twice, overlapping.
    /// </summary>
    public void Run(float delay = 0)
    {
        _rely.StartCoroutine(_run(delay));
    }

    private IEnumerator _run(float delay)
    {
        yield return new WaitForSeconds(delay);
        for (int i = 0; i < ls.Count; i++)
        {
            ls[i].Execute();
            yield return new WaitForSeconds(ls[i].Dur());
            ls[i].Finish();
        }
    }
}
