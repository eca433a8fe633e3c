using Scada.AutoReport.Config;

namespace Scada.AutoReport.Engine;

/// <summary>
/// The task item.
/// <para>Элемент задачи.</para>
/// </summary>
internal class TaskItem
{
    /// <summary>
    /// Starts false, so a task created inside an open window fires on its first check.
    /// </summary>
    private bool scheduleState = false;


    /// <summary>
    /// Initializes a new instance of the class.
    /// </summary>
    public TaskItem(TaskConfig config, TaskArgs? args = null)
    {
        Config = config ?? throw new ArgumentNullException(nameof(config));
        Schedule = new Schedule(config.ScheduleOptions);
        Args = args;
        ExecFlag = false;
    }


    /// <summary>
    /// Gets the task configuration.
    /// </summary>
    public TaskConfig Config { get; }

    /// <summary>
    /// Gets the schedule.
    /// </summary>
    public Schedule Schedule { get; }

    /// <summary>
    /// Gets the task arguments.
    /// </summary>
    public TaskArgs? Args { get; }

    /// <summary>
    /// Gets or sets the flag of the task execution.
    /// </summary>
    public bool ExecFlag { get; set; }


    /// <summary>
    /// Проверяет, удовлетворено ли расписание относительно указанных даты и времени.
    /// </summary>
    public void CheckSchedule(DateTime nowDT)
    {
        // The previous state must be read before it is overwritten to detect the transition.
        bool scheduleStatePrev = scheduleState;
        scheduleState = Schedule.IsSatisfied(nowDT);

        // Only the rising edge sets the flag, so the task runs once per window even though it is
        // checked repeatedly inside the ten minutes; the flag is never cleared here.
        if (!scheduleStatePrev && scheduleState)
            ExecFlag = true;
    }

    /// <summary>
    /// Returns a string that represents the current object.
    /// </summary>
    public override string ToString()
    {
        return $"[{Config.TaskOptions.ID}] {Config.TaskOptions.Name}";
    }
}
