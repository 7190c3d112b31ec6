/*
 * Lists the stages of setting time slots, starting from "not in that mode".
 */
namespace bravobex.Adapters
{
  public enum SetTimeSlotStage
  {
    NOT_IN_SET_TIMESLOT_MODE,
    
    SET_ZERO_PERIOD,

    CHECK_CORRECT_OWN_TIMESLOTS,

    WAIT_OTHER_DEVICE_SET_TIMESLOT,
  }
}
