// Stand-in for the framework's state machine classes (not the product's code): plain persistent
// classes holding what the project sets; no state machine engine.
using System;
using DevExpress.ExpressApp.StateMachine.Utils;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Xpo;

namespace DevExpress.ExpressApp.StateMachine.Utils
{
    public class MarkerObject
    {
        public MarkerObject(object value) { Value = value; }
        public object Value { get; private set; }
    }

    public class StringObject
    {
        public StringObject(string value) { Value = value; }
        public string Value { get; private set; }
    }
}

namespace DevExpress.ExpressApp.StateMachine.Xpo
{
    /// <summary>
    /// This stub only stores the settings. No engine shows transitions as actions or changes the
    /// target object's state property, as the framework's state machine module does for an active
    /// machine.
    /// </summary>
    public class XpoStateMachine : BaseObject
    {
        public XpoStateMachine(Session session) : base(session) { }
        public string Name { get; set; }
        public Type TargetObjectType { get; set; }
        public StringObject StatePropertyName { get; set; }
        public bool Active { get; set; }
        public bool ExpandActionsInDetailView { get; set; }
        public XpoState StartState { get; set; }

        [Association("StateMachine-States")]
        public XPCollection<XpoState> States { get { return GetCollection<XpoState>("States"); } }
    }

    public class XpoState : BaseObject
    {
        XpoStateMachine stateMachine;
        public XpoState(Session session) : base(session) { }
        public string Caption { get; set; }
        public MarkerObject Marker { get; set; }

        [Association("StateMachine-States")]
        public XpoStateMachine StateMachine
        {
            get { return stateMachine; }
            set { SetPropertyValue("StateMachine", ref stateMachine, value); }
        }

        [Association("State-Transitions"), Aggregated]
        public XPCollection<XpoTransition> Transitions { get { return GetCollection<XpoTransition>("Transitions"); } }

        public XpoTransition AddTransition(XpoState targetState, string caption, int index)
        {
            var transition = new XpoTransition(Session) { TargetState = targetState, Caption = caption, Index = index };
            Transitions.Add(transition);
            return transition;
        }
    }

    public class XpoTransition : BaseObject
    {
        XpoState sourceState;
        public XpoTransition(Session session) : base(session) { }
        public XpoState TargetState { get; set; }
        public string Caption { get; set; }
        public int Index { get; set; }

        [Association("State-Transitions")]
        public XpoState SourceState
        {
            get { return sourceState; }
            set { SetPropertyValue("SourceState", ref sourceState, value); }
        }
    }
}
