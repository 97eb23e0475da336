/*
 * Base for full-screen UI states. On start and on unfreeze it either pushes the update state or
 * asks the server for the current version. A numeric reply above the built-in version sets a
 * shared flag, so a later start or unfreeze of a state that allows forced updates pushes
 * UpdateState; this base class does not allow it. The connector comes from a prepared copy if
 * PrepareState made one, and otherwise from the prefab at GetPathToPrefab. It is then parented
 * last under the canvas.
 */
using Common.Managers;
using Common.Managers.States;
using Common.Managers.States.UI;
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

public static class SharedState
{
    /// <summary>
    /// Static, so every state sees the same flag; nothing here resets it.
    /// </summary>
    public static bool readyToUpdate = false;
}

public class HomeDesignState<T> : UIConnectedState<T> where T : UIConnector
{
    
    public override void StartState(StartParameter startParameter)
    {
        base.StartState(startParameter);

        if (SharedState.readyToUpdate && canForceUpdate)
        {
            Manager.Get<StateMachineManager>().PushState<States.UpdateState>();
        }
        else
        {
            CheckForUpdate();
        }

        MonoBehaviourSingleton<UtilScript>.get.OnChangeState(GetName());
    }

    private void CheckForUpdate()
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        // The request always reports the android platform.
        parameters.Add("platform", "android");
        SimpleRequestMaker.MakeRequest(
            Manager.Get<ConnectionInfoManager>().GetUrl("version"),
            "Match/GetCurrentVersion",
            parameters,
            (UnityEngine.WWW result) =>
            {
                OnGetVersion(result.text);
            },
            (string error) =>
            {
                Debug.LogError(error);
            },
            true);
    }

    void OnGetVersion(string version)
    {
        int newVersion = 0;
        // The reply is a JSON string: "\"4\"" deserialises to "4", parses to 4 and exceeds 3, so
        // the flag is set. A non-numeric reply leaves the flag unchanged.
        if (int.TryParse(JsonConvert.DeserializeObject<string>(version), out newVersion))
        {
            if (appVersion < newVersion)
            {
                SharedState.readyToUpdate = true;
            }
        }
    }

    private const int appVersion = 3;

    [HideInInspector]
    public GameObject preparedCopy;
    
    /// <summary>
    /// Subclasses override this to true to allow the forced update.
    /// </summary>
    protected virtual bool canForceUpdate => false;

    public override void UnfreezeState()
    {
        base.UnfreezeState();
        if (SharedState.readyToUpdate && canForceUpdate)
        {
            Manager.Get<StateMachineManager>().PushState<States.UpdateState>();
        }
        else
        {
            CheckForUpdate();
        }

        MonoBehaviourSingleton<UtilScript>.get.OnChangeState(GetName());
    }

    public List<string> prefabsPaths =  new List<string>();

    protected override GameObject CreateConnector()
    {
        // The prepared copy is returned without being cleared, so every later call returns the
        // same object.
        if (preparedCopy != null)
        {
            Debug.LogFormat("{0} using prepared copy", preparedCopy.name);
            return preparedCopy;
        }
        uiPrefab = Resources.Load<GameObject>(GetPathToPrefab());
        // Returns null when no prefab exists at the path.
        if (uiPrefab == null)
            return null;

        return Instantiate(uiPrefab);
    }

    protected override void InitConnector()
    {
        instantiatedPrefab.transform.SetParent(Manager.Get<CanvasManager>().canvas.transform, false);
        // Last sibling draws on top of the canvas's other children.
        instantiatedPrefab.transform.SetAsLastSibling();
    }

    public override void PrepareState()
    {
        preparedCopy = CreateConnector();
    }

    protected virtual string GetPathToPrefab()
    {
        return uiPrefabResource;
    }

    private string GetName()
    {
        return GetType().Name;
    }
}
