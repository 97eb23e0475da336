using System;
using System.Collections;
using System.Collections.Generic;
using Common.Model;
using UnityEngine;

namespace Common.Managers
{
    /// <summary>
    /// Remote settings ("model") for the game's modules. Init gives every module the cached or
    /// default settings at once and downloads the model from the "model" server; when it arrives
    /// each module gets it and OnModelDownloaded runs on each. When the download fails the modules
    /// go on with the cached or default settings, and OnModelDownloaded runs on those instead.
    /// </summary>
    public abstract class AbstractModelManager : Manager
    {
        public PolicyPopupSettings policyPopupSettings;

        public bool modelDownloaded { get; private set; }

        protected SafeModel safeModel;
        protected ModelDescription modelDescription;
        protected List<ModelModule> Modules;

        /// <summary>
        /// The version of the model's form this game reads.
        /// </summary>
        protected abstract int modelVersion { get; }

        protected virtual SafeModel.Mode modelMode
        {
            get { return SafeModel.Mode.MODEL; }
        }

        protected virtual bool forbiddenToLogFromSafeModel
        {
            get { return false; }
        }

        protected abstract List<ModelModule> ConstructModelModules();

        public override void Init()
        {
            Modules = ConstructModelModules();
            Modules.Add(policyPopupSettings = new PolicyPopupSettings());

            modelDescription = new ModelDescription();
            foreach (var module in Modules)
            {
                module.FillModelDescription(modelDescription);
            }

            StopCoroutinesAndDownload();
        }

        /// <summary>
        /// Whether the game may go on with the model as it is.
        /// </summary>
        public virtual bool ModelCheck()
        {
            return modelDownloaded;
        }

        /// <summary>
        /// Runs onError with the failure when the last download failed.
        /// </summary>
        public void CheckModelDownloadError(Action<string> onError)
        {
            if (safeModel != null && safeModel.isDone && safeModel.error != null)
            {
                onError(safeModel.error);
            }
        }

        /// <summary>
        /// After delay seconds, takes the settings the modules have (cached or default) as the
        /// model, unless one has been downloaded by then.
        /// </summary>
        public IEnumerator AssumeModelDownloaded(float delay)
        {
            if (delay > 0f)
            {
                yield return new WaitForSecondsRealtime(delay);
            }

            if (!modelDownloaded)
            {
                ModelDownloaded();
            }
        }

        /// <summary>
        /// Cancels a download under way and starts a new one; meanwhile the modules read the
        /// cached or default settings.
        /// </summary>
        protected void StopCoroutinesAndDownload()
        {
            StopAllCoroutines();

            var connection = Get<ConnectionInfoManager>();
            safeModel = new SafeModel(connection.gameName, connection.GetUrl("model"), modelDescription, modelMode, forbiddenToLogFromSafeModel);
            AssignSettings();

            safeModel.StartDownloadFromServer(this, () =>
            {
                AssignSettings();
                ModelDownloaded();
            });
            StartCoroutine(GoOnWhenDownloadFails());
        }

        private IEnumerator GoOnWhenDownloadFails()
        {
            while (!safeModel.isDone)
            {
                yield return null;
            }

            if (safeModel.error != null)
            {
                yield return AssumeModelDownloaded(0f);
            }
        }

        private void AssignSettings()
        {
            foreach (var module in Modules)
            {
                module.AssignSettings(safeModel.settings);
            }
        }

        /// <summary>
        /// Marks the model as there, then lets every module act on it.
        /// </summary>
        protected virtual void ModelDownloaded()
        {
            modelDownloaded = true;
            foreach (var module in Modules)
            {
                module.OnModelDownloaded();
            }
        }
    }
}
