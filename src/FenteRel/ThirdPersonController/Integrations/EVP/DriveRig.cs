/*
 * Holds a vehicle's seat pose targets. When a driver enters, it points a FullBodyBipedIK solver
 * and two hand Posers at them so hands, feet, thighs, elbows and knees follow the rig.
 * DriveVPPVehicle finds it among the vehicle's children and calls EnableDriveRig after snapping
 * the character to root.
 */
using RootMotion.FinalIK;
using UnityEngine;

namespace FenteRel.ThirdPersonController.Integrations.EVP
{
    public class DriveRig : MonoBehaviour {

        [Header("Body Parts Transform References")]
        public Transform root;
        public Transform leftHand, rightHand, leftFoot, rightFoot, leftThigh, rightThigh;

        
        
        [Header("Body Parts Transform Goals")]
        public Transform leftElbowGoal;
        public Transform rightElbowGoal;
        public Transform leftKneeGoal;
        public Transform rightKneeGoal;


        /// <summary>
        /// Scales the left hand, thigh and hand-poser weights. Bend constraints get weight - 0.5,
        /// so the default of 1 gives 0.5. The feet position and rotation weights are fixed at 1.
        /// </summary>
        [Header("Master Weight")]
        public float weight = 1;
        
        /// <summary>
        /// Needs a non-null solver and both posers. Every target assigned here replaces what the
        /// solver held before, and nothing in this class restores it.
        /// </summary>
        public void EnableDriveRig(FullBodyBipedIK fbik, Poser leftHandPoser, Poser rightHandPoser)
        {
            //Assigning  hands effectors 
            fbik.solver.leftHandEffector.target = leftHand;
            fbik.solver.leftHandEffector.positionWeight = fbik.solver.leftHandEffector.rotationWeight = weight;

            fbik.solver.leftArmChain.bendConstraint.bendGoal = leftElbowGoal;
            fbik.solver.leftArmChain.bendConstraint.weight = weight - 0.5f;



            fbik.solver.rightHandEffector.target = rightHand;
            fbik.solver.rightHandEffector.positionWeight = fbik.solver.rightHandEffector.rotationWeight = 1;

            fbik.solver.rightArmChain.bendConstraint.bendGoal = rightElbowGoal;
            fbik.solver.rightArmChain.bendConstraint.weight = weight - 0.5f;

            
            
            
            //Assigning  legs effectors 
            fbik.solver.leftFootEffector.target =  leftFoot;
            fbik.solver.leftFootEffector.positionWeight = fbik.solver.leftFootEffector.rotationWeight = 1;

            fbik.solver.leftThighEffector.target = leftThigh;
            fbik.solver.leftThighEffector.positionWeight = weight;

            fbik.solver.leftLegChain.bendConstraint.bendGoal = leftKneeGoal;
            fbik.solver.leftLegChain.bendConstraint.weight = weight- 0.5f;



            fbik.solver.rightFootEffector.target = rightFoot;
            fbik.solver.rightFootEffector.positionWeight = fbik.solver.rightFootEffector.rotationWeight = 1;

            fbik.solver.rightThighEffector.target = rightThigh;
            fbik.solver.rightThighEffector.positionWeight = weight;

            fbik.solver.rightLegChain.bendConstraint.bendGoal = rightKneeGoal;
            fbik.solver.rightLegChain.bendConstraint.weight = weight - 0.5f;



            leftHandPoser.poseRoot = leftHand;
            leftHandPoser.weight = leftHandPoser.localRotationWeight = weight;
            // AutoMapping runs after poseRoot is assigned, so it maps against the rig's hand
            // transform.
            leftHandPoser.AutoMapping();

            rightHandPoser.poseRoot = rightHand;
            rightHandPoser.weight = rightHandPoser.localRotationWeight = weight;
            rightHandPoser.AutoMapping();
        }

    }
}
