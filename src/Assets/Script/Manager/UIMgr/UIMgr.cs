/*
 * Opens and closes UI prefabs under the canvas root, and tracks which screens are open and which
 * stay resident. Each open path loads the prefab through ResourceCacheMgr. CreateUI or
 * CreateUIAsync then picks a fresh clone or a cached object, and the caller pauses the current
 * screen, pushes the new one on m_stack and calls OnEnter. AutoDestroy screens skip both the stack
 * and the lookup table, and Fixed screens skip the stack but are still recorded by name. Exit pops
 * or removes a screen, returns resident ones to the cache and resumes whatever is then on top,
 * while Clear resets all state and destroys the canvas children.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ExtensionMethods;

//UI管理者 负责UI的显示和卸载
public class UIMgr : Singleton<UIMgr>
{
    /// <summary>
    /// The top stacked screen, or null. Fixed and AutoDestroy screens never become current, and
    /// after the last stacked screen exits this is null again.
    /// </summary>
    private BaseUI m_currentUI;

    /// <summary>
    /// UI 栈
    /// </summary>
    private readonly Stack<BaseUI> m_stack;

    /// <summary>
    /// Screens by UIResource.Name, read by GetUI and Exit(UIResource). Resident screens stay here
    /// after they close, so GetUI can still return them.
    /// </summary>
    private readonly Dictionary<string, BaseUI> m_dicAllUI;

    /// <summary>
    /// Closed screens whose prefab sets m_inMemory, by name. CreateUI takes an entry out and reuses
    /// its object instead of cloning the prefab again.
    /// </summary>
    private readonly Dictionary<string, BaseUI> m_dicUIInMemory;

    /// <summary>
    /// Must stay public and parameterless, because Singleton&lt;UIMgr&gt; builds the instance with
    /// new T().
    /// </summary>
    public UIMgr()
    {
        m_stack = new Stack<BaseUI>();
        m_dicAllUI = new Dictionary<string, BaseUI>();
        m_dicUIInMemory = new Dictionary<string, BaseUI>();
    }

    public void OpenUIAsync(UIResource uiRsc, Action<BaseUI> callback = null, params object[] param)
    {
        // In editor mode the main screen is never built and the callback gets null. UIResource
        // does not overload ==, so this is a reference check and only the shared MainUI field
        // matches.
        if (Core.Instance.m_editorMode == true && uiRsc == UIResource.MainUI)
        {
            callback.InvokeSafe(null);
            return;
        }

        // CreateUIAsync may finish in a later frame, so the stack and the current screen are
        // touched only inside this callback, once the object exists.
        CreateUIAsync(uiRsc, Core.Instance.m_canvasRoot, newUI =>
        {
            if (newUI == null)
            {
                callback.InvokeSafe(null);
                return;
            }
            //弹出窗口做特殊处理
            if (newUI.m_uiShowType == UIShowType.AutoDestroy)
            {
                //这部分直接处理 不放到栈里面管理
                //它是临时界面 不是常驻场景的UI 现在显示下一个界面会关闭当前界面 ,具体哪个界面弹出界面时需要暂停当前界面交互需要在OnEnter使用SetInteractive函数进行处理
                newUI.OnEnter(param);
                callback.InvokeSafe(newUI);
                return;
            }
            //不用管理的UI不入栈
            if (newUI.m_uiShowType != UIShowType.Fixed)
            {
                // Pausing the old top before the push leaves only the new top active. When this
                // screen exits, Exit calls OnResume on the old top again.
                if (m_currentUI != null)
                    m_currentUI.OnPause();
                m_currentUI = newUI;
                m_stack.Push(m_currentUI);
            }
            newUI.OnEnter(param);
            // The key is m_rscData.Name, which the create step sets from uiRsc, so it equals
            // uiRsc.Name. On a second open of the same non-resident screen, the first entry is
            // kept while the new object is still pushed.
            if (!m_dicAllUI.ContainsKey(newUI.m_rscData.Name))
                m_dicAllUI.Add(uiRsc.Name, newUI);

            callback.InvokeSafe(newUI);
        });
    }

    /// <summary>
    /// 打开一个UI
    /// </summary>
    /// <param name="uiRsc"></param>
    /// <param name="param"></param>
    /// <returns></returns>
    public BaseUI OpenUI(UIResource uiRsc, params object[] param)
    {
        if (Core.Instance.m_editorMode == true && uiRsc == UIResource.MainUI)
        {
            return null;
        }

        //先实例化 通过UI控件里的方法决定是否显示 是先OnEnter UI再显示还是先显示UI在OnEnter
        BaseUI newUI = CreateUI(uiRsc, Core.Instance.m_canvasRoot);
        if (newUI == null)
        {
            return null;
        }

        //弹出窗口做特殊处理
        if (newUI.m_uiShowType == UIShowType.AutoDestroy)
        {
            //这部分直接处理 不放到栈里面管理
            //它是临时界面 不是常驻场景的UI 现在显示下一个界面会关闭当前界面 ,具体哪个界面弹出界面时需要暂停当前界面交互需要在OnEnter使用SetInteractive函数进行处理
            newUI.OnEnter(param);
            return newUI;
        }
        //不用管理的UI不入栈
        if (newUI.m_uiShowType != UIShowType.Fixed)
        {
            if (m_currentUI != null)
                m_currentUI.OnPause();
            m_currentUI = newUI;
            m_stack.Push(m_currentUI);
        }

        newUI.OnEnter(param);
        if (!m_dicAllUI.ContainsKey(newUI.m_rscData.Name))
            m_dicAllUI.Add(uiRsc.Name, newUI);
        return newUI;
    }

    /// <summary>
    /// Same flow as OpenUI for screens whose component is a CallbackUI, and ok and cancel go to its
    /// OnEnter. Unlike the other overloads, it has no editor-mode check.
    /// </summary>
    public BaseUI OpenUI(UIResource uiRsc, Action ok, Action cancel, params object[] param)
    {
        BaseUI baseUi = CreateUI(uiRsc, Core.Instance.m_canvasRoot);
        if (baseUi == null)
        {
            return null;
        }
        CallbackUI callbackUi = baseUi as CallbackUI;
        if (callbackUi == null)
        {
            // The object is already instantiated at this point, so it is destroyed before null is
            // returned.
            UnityEngine.Object.Destroy(baseUi.gameObject);
            Utility.LogError("create call back ui error   " + uiRsc.Name);
            return null;
        }
        //弹出窗口做特殊处理
        if (callbackUi.m_uiShowType == UIShowType.AutoDestroy)
        {
            //这部分直接处理 不放到栈里面管理
            //它是临时界面 不是常驻场景的UI 现在显示下一个界面会关闭当前界面 ,具体哪个界面弹出界面时需要暂停当前界面交互需要在OnEnter使用SetInteractive函数进行处理
            callbackUi.OnEnter(ok, cancel, param);
            return callbackUi;

        }
        //不用管理的UI不入栈
        if (callbackUi.m_uiShowType != UIShowType.Fixed)
        {
            if (m_currentUI != null)
                m_currentUI.OnPause();
            m_currentUI = callbackUi;
            m_stack.Push(m_currentUI);
        }

        callbackUi.OnEnter(ok, cancel, param);
        if (!m_dicAllUI.ContainsKey(callbackUi.m_rscData.Name))
            m_dicAllUI.Add(uiRsc.Name, callbackUi);
        return baseUi;
    }

    /// <summary>
    /// Async form of CreateUI: the same three cases run once the prefab arrives, and the result
    /// goes to callback instead of being returned.
    /// </summary>
    private void CreateUIAsync(UIResource uiRsc, Transform parent, Action<BaseUI> callback)
    {
        //动态加载到场景中
        ResourceCacheMgr.Instance.LoadAssetAsync<GameObject>(uiRsc.Path, (prefab) =>
        {
            if (prefab == null)
            {
                callback.InvokeSafe(null);
                return;
            }
            // The prefab's own component is read only for its settings. What is shown is always a
            // new clone or a cached object.
            var ui = prefab.GetComponent<BaseUI>();
            if (ui.m_uiShowType == UIShowType.AutoDestroy)
            {
                GameObject newGo = Utility.CreateGameObject(uiRsc.Path, parent);

                BaseUI newUI = newGo.GetComponent<BaseUI>();
                newUI.m_rscData = uiRsc;
                callback.InvokeSafe(newUI);
            }
            else if (ui.m_inMemory)
            {
                // 将没有销毁的缓存起来，直接显示不用资源加载。
                if (m_dicUIInMemory.TryGetValue(uiRsc.Name, out BaseUI newUI))
                {
                    // Taking the entry out while the screen is shown lets Exit add it back later
                    // without a duplicate key.
                    m_dicUIInMemory.Remove(uiRsc.Name);
                }
                else
                {
                    GameObject newGo = Utility.CreateGameObject(uiRsc.Path, parent);

                    newUI = newGo.GetComponent<BaseUI>();
                    newUI.m_rscData = uiRsc;
                }
                callback.InvokeSafe(newUI);
            }
            else
            {
                GameObject newGo = Utility.CreateGameObject(uiRsc.Path, parent);
                BaseUI newUI = newGo.GetComponent<BaseUI>();
                newUI.m_rscData = uiRsc;
                callback.InvokeSafe(newUI);
            }
        });
    }

    /// <summary>
    /// Loads the prefab synchronously and returns the object to show, or null when the path does
    /// not load. AutoDestroy is checked before m_inMemory, so such prefabs are always cloned fresh.
    /// Each new object gets m_rscData, which Exit later uses as its key.
    /// </summary>
    private BaseUI CreateUI(UIResource uiRsc, Transform parent)
    {
        //动态加载到场景中
        GameObject prefab = ResourceCacheMgr.Instance.Load(uiRsc.Path) as GameObject;
        if (prefab == null)
        {
            return null;
        }
        BaseUI ui = prefab.GetComponent<BaseUI>();
        if (ui.m_uiShowType == UIShowType.AutoDestroy)
        {
            GameObject newGo = Utility.CreateGameObject(uiRsc.Path ,parent);

            BaseUI newUI = newGo.GetComponent<BaseUI>();
            newUI.m_rscData = uiRsc;

            return newUI;
        }
        else if (ui.m_inMemory)
        {
            // 将没有销毁的缓存起来，直接显示不用资源加载。
            if (m_dicUIInMemory.TryGetValue(uiRsc.Name, out BaseUI newUI))
            {
                m_dicUIInMemory.Remove(uiRsc.Name);
            }
            else
            {
                GameObject newGo = Utility.CreateGameObject(uiRsc.Path, parent);
                newUI = newGo.GetComponent<BaseUI>();
                newUI.m_rscData = uiRsc;
            }
            return newUI;
        }
        else
        {
            GameObject newGo = Utility.CreateGameObject(uiRsc.Path, parent);
            BaseUI newUI = newGo.GetComponent<BaseUI>();
            newUI.m_rscData = uiRsc;
            return newUI;
        }

    }

    /// <summary>
    /// 关闭最顶层的UI
    /// </summary>
    public void Exit()
    {
        if (m_currentUI == null)
            return;
        m_currentUI.OnExit();
        // Resident screens go to the cache but stay in m_dicAllUI, while other screens leave the
        // lookup table.
        if (m_currentUI.m_inMemory)
        {
            if (!m_dicUIInMemory.ContainsKey(m_currentUI.m_rscData.Name))
                m_dicUIInMemory.Add(m_currentUI.m_rscData.Name, m_currentUI);
        }
        else
        {
            m_dicAllUI.Remove(m_currentUI.m_rscData.Name);
        }
        if (m_currentUI.m_uiShowType != UIShowType.Fixed)
        {
            // Open pushes m_currentUI last, so Pop removes it. For example, with a stack of A, B,
            // C and C current, C is popped, B becomes current and B.OnResume runs.
            m_stack.Pop();
            if (m_stack.Count > 0)
            {
                m_currentUI = m_stack.Peek();
                m_currentUI.OnResume();
            }
            else
            {
                m_currentUI = null;
            }
        }
    }

    /// <summary>
    /// 关闭指定的界面，不管这个UI位置在哪儿，直接关闭
    /// </summary>
    /// <param name="uiRsc"></param>
    public void Exit(UIResource uiRsc)
    {
        // Looks the screen up by name rather than by stack position, so it can close a screen
        // lying below the top.
        m_dicAllUI.TryGetValue(uiRsc.Name, out BaseUI ui);
        //如果不为空在调用OnExit()
        if (ui != null)
        {
            ui.OnExit();

            if (ui.m_inMemory)
            {
                if (!m_dicUIInMemory.ContainsKey(ui.m_rscData.Name))
                    m_dicUIInMemory.Add(ui.m_rscData.Name, ui);
            }
            else
            {
                m_dicAllUI.Remove(ui.m_rscData.Name);
            }

            // The Contains check skips screens that are not on the stack, such as Fixed ones or
            // ones already popped.
            if (ui.m_uiShowType != UIShowType.Fixed && m_stack.Contains(ui))
            {
                RemoveFromStack(ui);
                // Only closing the top changes the current screen. Closing B out of A, B, C leaves
                // C current and calls no OnResume.
                if (ui == m_currentUI)
                {
                    m_currentUI = m_stack.Count > 0 ? m_stack.Peek() : null;
                    if (m_currentUI != null)
                        m_currentUI.OnResume();
                }
            }
        }
    }

    /// <summary>
    /// ToArray lists the top first, so pushing from the last index back rebuilds the same order
    /// without ui. For bottom A, B, C top, the array is [C, B, A], and removing B pushes A then C.
    /// Every copy of ui is dropped.
    /// </summary>
    private void RemoveFromStack(BaseUI ui)
    {
        BaseUI[] items = m_stack.ToArray();
        m_stack.Clear();
        for (int i = items.Length - 1; i >= 0; i--)
        {
            if (items[i] != ui)
                m_stack.Push(items[i]);
        }
    }

    /// <summary>
    /// 获取界面  如果没有打开就返回空
    /// </summary>
    /// <param name="uiRsc"></param>
    /// <returns></returns>
    public BaseUI GetUI(UIResource uiRsc)
    {
        // Returns null for unknown names. Resident screens that were closed are still returned,
        // because they stay in m_dicAllUI.
        m_dicAllUI.TryGetValue(uiRsc.Name, out BaseUI ui);
        return ui;
    }

    /// <summary>
    /// Drops all bookkeeping without calling OnExit on any screen, then destroys the objects under
    /// the canvas root.
    /// </summary>
    public void Clear()
    {
        m_dicAllUI.Clear();
        m_dicUIInMemory.Clear();
        m_stack.Clear();
        m_currentUI = null;

        //清除缓存中已经加载的UI
        for (int i = 0; i < Core.Instance.m_canvasRoot.childCount; i++)
        {
            // Destroy is deferred to the end of the frame, so childCount and the indices do not
            // shift during this loop and every child is reached.
            GameObject.Destroy(Core.Instance.m_canvasRoot.GetChild(i).gameObject);
        }
    }

}
