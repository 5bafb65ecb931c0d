/*
 * Defines the network packets for three character states: skill waiting, immobile and in hot
 * springs. Each packet class is tied to its state type and its nested converter through the
 * StatePacket attribute. When a packet arrives, the converter's ToState looks up the target
 * character by dest_object_id in StageManager and builds a new state object for it. When a local
 * state is sent, ToPacket writes only the owner's stage object id, so no other state data goes
 * into the packet. Of the three, only the immobile converter checks StageManager's validity first.
 */
using UnityEngine;


//---------------------------------------------------------------
//	CharacterStateSkillWaiting
//---------------------------------------------------------------

//Class and converter for the state used when charging / casting a skill
[StatePacket( typeof( CharacterStateSkillWaiting ), typeof( Coop_Model_CharacterSkillWaiting.Converter ) )]
public class Coop_Model_CharacterSkillWaiting : Coop_Model_StatePacket
{
    public Coop_Model_CharacterSkillWaiting()
    {
        // The constructor sets only the packet kind; dest_object_id stays unset until ToPacket
        // fills it.
        this.packet_type = PACKET_TYPE.CHARACTER_SKILL_WAITING;
    }

    public class Converter : IStatePacketConverter
    {

        public IState ToState( Coop_Model_StatePacket packet  )
        {
            // The state is rebuilt from the target character alone. A direct cast throws if the
            // object found is not a Character, but a null lookup passes through as null.
            Character destination = (Character)StageManager.I.GetStageObject( packet.dest_object_id );

            CharacterStateSkillWaiting ret = new CharacterStateSkillWaiting( destination );

            return ret;
        }

        public Coop_Model_StatePacket ToPacket( IState state )
        {
            // The converter expects only the state type named in the attribute; any other state
            // makes this cast throw InvalidCastException.
            CharacterStateSkillWaiting s = (CharacterStateSkillWaiting)state;

            Coop_Model_CharacterSkillWaiting ret = new Coop_Model_CharacterSkillWaiting();
            // The owner is turned back into its stage id, which ToState on the receiving side uses
            // to find the same character.
            ret.dest_object_id = StageManager.I.GetStageObjectId( s.owner );

            return ret;
        }
    }
}

//---------------------------------------------------------------
//	CharacterStateImmobile
//---------------------------------------------------------------

[StatePacket( typeof( CharacterStateImmobile ), typeof( Coop_Model_CharacterStateImmobile.Converter ) )]
public class Coop_Model_CharacterStateImmobile : Coop_Model_StatePacket
{
    public Coop_Model_CharacterStateImmobile()
    {
        this.packet_type = PACKET_TYPE.CHARACTER_IMMOBILE;
    }

    public class Converter : IStatePacketConverter
    {

        public IState ToState( Coop_Model_StatePacket packet )
        {
            Coop_Model_CharacterStateImmobile pk = (Coop_Model_CharacterStateImmobile)packet;


            Character destination = (Character)StageManager.I.GetStageObject( packet.dest_object_id );

            CharacterStateImmobile ret = new CharacterStateImmobile( destination );

            return ret;
        }

        public Coop_Model_StatePacket ToPacket( IState state )
        {
            // StageManager is not valid so we cannot know the packet
            if ( false == StageManager.IsValid() )
            {
                return null;
            }

            CharacterStateImmobile s = (CharacterStateImmobile)state;

            Coop_Model_CharacterStateImmobile ret = new Coop_Model_CharacterStateImmobile();
            ret.dest_object_id = StageManager.I.GetStageObjectId( s.owner );

            return ret;
        }

    }

}

//---------------------------------------------------------------
//	CharacterStateInHotSprings
//---------------------------------------------------------------

[StatePacket( typeof( CharacterStateInHotSprings ), typeof( Coop_Model_CharacterStateInHotSprings.Converter ) )]
public class Coop_Model_CharacterStateInHotSprings : Coop_Model_StatePacket
{
    public Coop_Model_CharacterStateInHotSprings()
    {
        this.packet_type = PACKET_TYPE.CHARACTER_INHOTSPRINGS;
    }

    public class Converter : IStatePacketConverter
    {

        public IState ToState( Coop_Model_StatePacket packet )
        {
            Coop_Model_CharacterStateInHotSprings pk = (Coop_Model_CharacterStateInHotSprings)packet;

            // This reads the id from the typed packet, but it is the same inherited field that the
            // base packet exposes.
            Character destination = (Character)StageManager.I.GetStageObject( pk.dest_object_id );

            CharacterStateInHotSprings ret = new CharacterStateInHotSprings( destination );

            return ret;
        }

        public Coop_Model_StatePacket ToPacket( IState state )
        {
            CharacterStateInHotSprings s = (CharacterStateInHotSprings)state;

            Coop_Model_CharacterStateInHotSprings ret = new Coop_Model_CharacterStateInHotSprings();
            // As in the other converters, the owner's stage id is the only data copied into the
            // packet.
            ret.dest_object_id = StageManager.I.GetStageObjectId( s.owner );

            return ret;
        }

    }

}
