/*
 * Supplies the game's own person types to the engine's person factory: identities built from
 * bytes, specs built from property maps, persons built fresh or from saved data, and interactive
 * AI chosen by the spec's ID. New persons get a PersonIdentity_Game carrying the PersonType read
 * from their PersonSpec_Game.
 */
using Google.Protobuf;
using RALREVAN;
using RALREVAN.WB;
using RALREVAN.WB2D;
using System.Collections.Generic;

namespace Game
{
    public class PersonFactory : RALREVAN.WB2D.PersonFactory
    {
        private static PersonFactory s_instance;

        public PersonFactory()
        {
            s_instance = this;
        }

        ~PersonFactory()
        {
            if (ReferenceEquals(s_instance, this))
                s_instance = null;
        }

        public static PersonFactory Get
        {
            get { return s_instance; }
        }

        public override RALREVAN.WB.PersonIdentity CreatePersonIdentity(ByteString pBytes)
        {
            return new PersonIdentity_Game(pBytes);
        }

        public override RALREVAN.WB.PersonSpec CreatePersonSpec(Dictionary<string, string> properties)
        {
            return new PersonSpec_Game(properties);
        }

        public override RALREVAN.WB.Person CreatePerson(RALREVAN.WB.PersonSpec pSpec, RALREVAN.WB.WorldObject_Walkable pWalkableObject, RALREVAN.WB.WorldObjectPedFlowPointSpec pPoint)
        {
            // pSpec must be a PersonSpec_Game, since its PersonType seeds the new identity; the
            // identity's second argument is null.
            return new Person_Game(pSpec, pWalkableObject, pPoint, new PersonIdentity_Game(((pSpec as PersonSpec_Game).PersonType), null));
        }

        public override RALREVAN.WB.Person CreatePerson(RALREVAN.WB.PersonData pData)
        {
            var pNewPerson = new Person_Game();
            // A person whose saved data fails to read is discarded, and null is returned instead.
            if (pNewPerson.ReadData(pData))
                return pNewPerson;

            return null;
        }

        public override RALREVAN.WB.PersonAI_InteractiveDecoration CreateInteractiveAI(RALREVAN.WB.Person pPerson, RALREVAN.WB.WorldObject_Walkable pWalkableObject, RALREVAN.WB.WorldObjectPedFlowNodeSpec pNode)
        {
            var strUniquePersonID = pPerson.Spec.UniquePersonID;

            // The match is an ordinal, case-sensitive substring test, so any UniquePersonID
            // containing "jogger", such as "park_jogger_2", gets jogger AI; every other ID gets
            // null.
            if (strUniquePersonID.Contains("jogger"))
            {
                return new PersonAI_Jogger(pPerson, pWalkableObject, pNode);
            }

            return null;
        }

        protected override RALREVAN.WB.PersonAI_InteractiveDecoration CreateInteractiveAI(RALREVAN.WB.Person pPerson, RALREVAN.WB.PersonAIData pData)
        {
            var strUniqueNPCID = pPerson.Spec.UniquePersonID;

            if (strUniqueNPCID.Contains("jogger"))
            {
                // Same ID test as the overload above, but the jogger AI is rebuilt from its saved
                // PersonAIData.
                return new PersonAI_Jogger(pPerson, pData);
            }

            return null;
        }
    }
}
