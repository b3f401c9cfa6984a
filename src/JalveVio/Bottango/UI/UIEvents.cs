/*
 * Event payloads broadcast to EventsManager listeners. Being records, they compare by value, so an
 * event built with the same fields equals one that was sent.
 */
using System.Collections.Generic;
using JalveVio.Bottango.Articulation;

namespace JalveVio.Bottango.UI
{
    public record UIEvent_PartsDestroyed(List<Part> parts);
    public record UIEvent_ShowGenericModal(GenericModalData modalData);
    public record UIEvent_PartReparented(Part part, Part newParent);
    public record UIEvent_PartIndexChanged(Part part, int index);
    public record UIEvent_PoseBlendTargetPoseAdded(PoseBlend poseBlend, PoseBlend.PoseBlendWeightPoint weightPoint, int index);
    public record UIEvent_PoseMixerTargetPoseRemoved(PoseMixer poseMixer, TargetPose targetPose);
}
