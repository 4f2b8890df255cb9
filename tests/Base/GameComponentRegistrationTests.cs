using System;
using System.Collections.Generic;
using RALREVAN;
using UnityEngine;
using Xunit;

namespace Tests.Base
{
    public class GameComponentRegistrationTests
    {
        public class Registered_Base : GameComponent
        {
            public static List<Type> s_lst_Created = new List<Type>();
            public Registered_Base() { s_lst_Created.Add(GetType()); }
        }

        public class Registered_Derived : Registered_Base
        {
        }

        // AppFlow.Start registers the base layer's types first and each upper layer's after them;
        // a type derived from a registered one takes its entry, so only the most derived is made.
        [Fact]
        public void OnlyTheMostDerivedOfARegisteredTypeIsCreated()
        {
            RALREVANEngine pEngine = new GameObject("Engine").AddComponent<RALREVANEngine>();
            pEngine.RegisterGameComponentType<Registered_Base>();
            pEngine.RegisterGameComponentType<Registered_Derived>();
            Registered_Base.s_lst_Created.Clear();
            pEngine.InstantiateGameComponents();
            Assert.Equal(new[] { typeof(Registered_Derived) }, Registered_Base.s_lst_Created);

            // A base registered after its derived type is an entry of its own: both are made.
            RALREVANEngine pOther = new GameObject("Engine").AddComponent<RALREVANEngine>();
            pOther.RegisterGameComponentType<Registered_Derived>();
            pOther.RegisterGameComponentType<Registered_Base>();
            Registered_Base.s_lst_Created.Clear();
            pOther.InstantiateGameComponents();
            Assert.Equal(new[] { typeof(Registered_Derived), typeof(Registered_Base) }, Registered_Base.s_lst_Created);
        }
    }
}
