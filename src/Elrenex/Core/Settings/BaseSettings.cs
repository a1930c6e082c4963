/*
 * Serves as a self-typed base for settings assets. It provides a change event, a reflection-based
 * copy of one instance's fields into another, and a registry of contributors keyed by member name.
 * Derived setters and outside callers use ApplySettings to copy and notify. Contributors
 * registered through RegisterContribution trigger the same notification whenever they report an
 * update, and derived classes read their values through GetContributions using the same member
 * name.
 */
using Elrenex.Core.Settings.Factor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using UnityEngine;

namespace Elrenex.Core.Settings
{
    public class BaseSettings<TSelf> : ScriptableObject where TSelf : BaseSettings<TSelf>
    {
        /// <summary>
        /// Maps a member name to its contributors. Values are stored as object because each list
        /// can hold ISettingFieldContribution of a different T, and a contributor appears at most
        /// once per name.
        /// </summary>
        private Dictionary<string, List<object>> fieldContributors = new();

        public event Action<TSelf> OnSettingsChanged;

        /// <summary>
        /// A null source returns early without notifying. Otherwise every instance field that
        /// GetFields returns for TSelf is copied from the source. Private fields of base classes,
        /// such as the contributor map and the event here, are not returned by GetFields and so are
        /// not overwritten. The derived hook runs before external subscribers.
        /// </summary>
        public virtual void ApplySettings(TSelf newSettings)
        {
            if (newSettings == null)
            {
                return;
            }

            FieldInfo[] fields = typeof(TSelf).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

            foreach (var field in fields)
            {
                // Delegate-typed fields declared on TSelf are skipped, so the source's handlers
                // never replace this instance's handlers.
                if (typeof(Delegate).IsAssignableFrom(field.FieldType))
                {
                    continue;
                }

                field.SetValue(this, field.GetValue(newSettings));
            }

            OnSettingsChangedHandler();
            OnSettingsChanged?.Invoke((TSelf)this);
        }

        /// <summary>
        /// Writes each field back to itself, so the net effect is only the handler call and the
        /// event. Callers that mutate fields directly use this to broadcast the change.
        /// </summary>
        public virtual void ApplySettings()
        {
            FieldInfo[] fields = typeof(TSelf).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

            foreach (var field in fields)
            {
                field.SetValue(this, field.GetValue(this));
            }

            OnSettingsChangedHandler();
            OnSettingsChanged?.Invoke((TSelf)this);
        }

        protected virtual void OnSettingsChangedHandler()
        {

        }

        protected void ClearFactorsData()
        {
            UnregisterAllContribution();
        }

        public void Subscribe(Action<TSelf> callback)
        {
            OnSettingsChanged += callback;
        }

        public void Unsubscribe(Action<TSelf> callback)
        {
            OnSettingsChanged -= callback;
        }

        /// <summary>
        /// Drops every subscriber at once, including ones added by other objects.
        /// </summary>
        public void UnsubscribeAll()
        {
            OnSettingsChanged = null;
        }

        /// <summary>
        /// The field selector is reduced to a member name, which becomes the lookup key for
        /// GetContributions. The -= before += keeps exactly one subscription per contributor, even
        /// when the same contributor is registered twice or for several fields. Listeners are
        /// notified right away so they see the new contribution.
        /// </summary>
        public void RegisterContribution<T>(Expression<Func<TSelf, T>> fieldSelector, ISettingFieldContribution<T> contributor)
        {
            string fieldName = GetFieldName(fieldSelector);

            if (!fieldContributors.ContainsKey(fieldName))
            {
                fieldContributors[fieldName] = new List<object>();
            }

            if (!fieldContributors[fieldName].Contains(contributor))
            {
                fieldContributors[fieldName].Add(contributor);
            }

            INotifyContributionChanged notify = contributor as INotifyContributionChanged;
            if (notify != null)
            {
                notify.OnContributionUpdated -= NotifySettingsChanged;
                notify.OnContributionUpdated += NotifySettingsChanged;
            }

            NotifySettingsChanged();
        }


        public void UnregisterAllContribution()
        {
            // Unsubscribe from all contributors before clearing
            foreach (var contributor in fieldContributors.Values
                         .SelectMany(contributors => contributors)
                         .Distinct()  // Avoid duplicate unsubscription attempts
                         .OfType<INotifyContributionChanged>())
            {
                contributor.OnContributionUpdated -= NotifySettingsChanged;
            }

            fieldContributors.Clear();
        }

        /// <summary>
        /// An unknown name yields an empty list. Contributors registered with a different T are
        /// filtered out by OfType, and each remaining one is asked for its value for this name.
        /// </summary>
        protected List<T> GetContributions<T>(string fieldName)
        {
            if (!fieldContributors.TryGetValue(fieldName, out var contributors))
            {
                return new List<T>();
            }

            return contributors
                .OfType<ISettingFieldContribution<T>>()
                .Select(c => c.GetContributionFor(fieldName))
                .ToList();
        }

        private void NotifySettingsChanged()
        {
            OnSettingsChangedHandler();
            OnSettingsChanged?.Invoke((TSelf)this);
        }

        /// <summary>
        /// Only a direct member access is accepted. For example, s =&gt; s.Speed gives "Speed", and
        /// a nested chain like s =&gt; s.A.B gives "B". Any other body, such as a method call,
        /// throws ArgumentException.
        /// </summary>
        private static string GetFieldName<T>(Expression<Func<TSelf, T>> expr)
        {
            if (expr.Body is MemberExpression memberExpr)
                return memberExpr.Member.Name;

            throw new ArgumentException("Invalid expression", nameof(expr));
        }
    }
}
