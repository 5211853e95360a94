namespace TimerCounterWatchdog
{
    partial class TimerCounterWatchdog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.Label valueLabel;
            System.Windows.Forms.Label interruptLabel;
            System.Windows.Forms.Label outputActionLabel;
            System.Windows.Forms.Label timeBaseLabel;
            System.Windows.Forms.Label modeLabel;
            System.Windows.Forms.Label timerCounterWatchdogLabel;
            System.Windows.Forms.Label reloadValueLabel;
            System.Windows.Forms.Label downStatusLabel;
            System.Windows.Forms.Label triggerStateLabel;
            System.Windows.Forms.Label outputStateLabel;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TimerCounterWatchdog));
            this.initGroupBox = new System.Windows.Forms.GroupBox();
            this.singleRadioButton = new System.Windows.Forms.RadioButton();
            this.diffRadioButton = new System.Windows.Forms.RadioButton();
            this.outputActionComboBox = new System.Windows.Forms.ComboBox();
            this.interruptCheckBox = new System.Windows.Forms.CheckBox();
            this.timeBaseComboBox = new System.Windows.Forms.ComboBox();
            this.modeComboBox = new System.Windows.Forms.ComboBox();
            this.timerCounterWatchdogComboBox = new System.Windows.Forms.ComboBox();
            this.reloadValueUP = new System.Windows.Forms.NumericUpDown();
            this.stopButton = new System.Windows.Forms.Button();
            this.startButton = new System.Windows.Forms.Button();
            this.timerValueLabel = new System.Windows.Forms.Label();
            this.timerDisplayTimer = new System.Windows.Forms.Timer(this.components);
            this.timerDownStatusLabel = new System.Windows.Forms.Label();
            this.timerTriggerStateLabel = new System.Windows.Forms.Label();
            this.timerOutputStateLabel = new System.Windows.Forms.Label();
            this.stateGroupBox = new System.Windows.Forms.GroupBox();
            this.timerInterruptCounterLabel = new System.Windows.Forms.Label();
            this.timerDigitalOutputsLabel = new System.Windows.Forms.Label();
            this.interruptCounterLabel = new System.Windows.Forms.Label();
            this.digitalOutputsLabel = new System.Windows.Forms.Label();
            this.controlsGroupBox = new System.Windows.Forms.GroupBox();
            this.triggerButton = new System.Windows.Forms.Button();
            valueLabel = new System.Windows.Forms.Label();
            interruptLabel = new System.Windows.Forms.Label();
            outputActionLabel = new System.Windows.Forms.Label();
            timeBaseLabel = new System.Windows.Forms.Label();
            modeLabel = new System.Windows.Forms.Label();
            timerCounterWatchdogLabel = new System.Windows.Forms.Label();
            reloadValueLabel = new System.Windows.Forms.Label();
            downStatusLabel = new System.Windows.Forms.Label();
            triggerStateLabel = new System.Windows.Forms.Label();
            outputStateLabel = new System.Windows.Forms.Label();
            this.initGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.reloadValueUP)).BeginInit();
            this.stateGroupBox.SuspendLayout();
            this.controlsGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // valueLabel
            // 
            valueLabel.AutoSize = true;
            valueLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            valueLabel.Location = new System.Drawing.Point(6, 21);
            valueLabel.Name = "valueLabel";
            valueLabel.Size = new System.Drawing.Size(39, 13);
            valueLabel.TabIndex = 0;
            valueLabel.Text = "Value";
            // 
            // interruptLabel
            // 
            interruptLabel.AutoSize = true;
            interruptLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            interruptLabel.Location = new System.Drawing.Point(8, 148);
            interruptLabel.Name = "label1";
            interruptLabel.Size = new System.Drawing.Size(55, 13);
            interruptLabel.TabIndex = 17;
            interruptLabel.Text = "Interrupt";
            // 
            // outputActionLabel
            // 
            outputActionLabel.AutoSize = true;
            outputActionLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            outputActionLabel.Location = new System.Drawing.Point(6, 124);
            outputActionLabel.Name = "outputActionLabel";
            outputActionLabel.Size = new System.Drawing.Size(84, 13);
            outputActionLabel.TabIndex = 15;
            outputActionLabel.Text = "Output action";
            // 
            // timeBaseLabel
            // 
            timeBaseLabel.AutoSize = true;
            timeBaseLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            timeBaseLabel.Location = new System.Drawing.Point(8, 97);
            timeBaseLabel.Name = "timeBaseLabel";
            timeBaseLabel.Size = new System.Drawing.Size(65, 13);
            timeBaseLabel.TabIndex = 12;
            timeBaseLabel.Text = "Time base";
            // 
            // modeLabel
            // 
            modeLabel.AutoSize = true;
            modeLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            modeLabel.ForeColor = System.Drawing.SystemColors.ControlText;
            modeLabel.Location = new System.Drawing.Point(6, 44);
            modeLabel.Name = "modeLabel";
            modeLabel.Size = new System.Drawing.Size(151, 13);
            modeLabel.TabIndex = 11;
            modeLabel.Text = "Operating mode selection";
            // 
            // timerCounterWatchdogLabel
            // 
            timerCounterWatchdogLabel.AutoSize = true;
            timerCounterWatchdogLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            timerCounterWatchdogLabel.Location = new System.Drawing.Point(6, 17);
            timerCounterWatchdogLabel.Name = "timerCounterWatchdogLabel";
            timerCounterWatchdogLabel.Size = new System.Drawing.Size(232, 13);
            timerCounterWatchdogLabel.TabIndex = 9;
            timerCounterWatchdogLabel.Text = "Index Timer/Counter/Watchdog (0 to 2)";
            // 
            // reloadValueLabel
            // 
            reloadValueLabel.AutoSize = true;
            reloadValueLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            reloadValueLabel.Location = new System.Drawing.Point(6, 70);
            reloadValueLabel.Name = "reloadValueLabel";
            reloadValueLabel.Size = new System.Drawing.Size(156, 13);
            reloadValueLabel.TabIndex = 0;
            reloadValueLabel.Text = "Reload Value (1 to 65535)";
            // 
            // downStatusLabel
            // 
            downStatusLabel.AutoSize = true;
            downStatusLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            downStatusLabel.Location = new System.Drawing.Point(6, 45);
            downStatusLabel.Name = "downStatusLabel";
            downStatusLabel.Size = new System.Drawing.Size(79, 13);
            downStatusLabel.TabIndex = 0;
            downStatusLabel.Text = "Down Status";
            // 
            // triggerStateLabel
            // 
            triggerStateLabel.AutoSize = true;
            triggerStateLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            triggerStateLabel.Location = new System.Drawing.Point(6, 69);
            triggerStateLabel.Name = "triggerStateLabel";
            triggerStateLabel.Size = new System.Drawing.Size(81, 13);
            triggerStateLabel.TabIndex = 0;
            triggerStateLabel.Text = "Trigger State";
            // 
            // outputStateLabel
            // 
            outputStateLabel.AutoSize = true;
            outputStateLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            outputStateLabel.Location = new System.Drawing.Point(6, 93);
            outputStateLabel.Name = "outputStateLabel";
            outputStateLabel.Size = new System.Drawing.Size(79, 13);
            outputStateLabel.TabIndex = 0;
            outputStateLabel.Text = "Output State";
            // 
            // initGroupBox
            // 
            this.initGroupBox.Controls.Add(this.singleRadioButton);
            this.initGroupBox.Controls.Add(this.diffRadioButton);
            this.initGroupBox.Controls.Add(interruptLabel);
            this.initGroupBox.Controls.Add(this.outputActionComboBox);
            this.initGroupBox.Controls.Add(outputActionLabel);
            this.initGroupBox.Controls.Add(this.interruptCheckBox);
            this.initGroupBox.Controls.Add(this.timeBaseComboBox);
            this.initGroupBox.Controls.Add(timeBaseLabel);
            this.initGroupBox.Controls.Add(modeLabel);
            this.initGroupBox.Controls.Add(this.modeComboBox);
            this.initGroupBox.Controls.Add(timerCounterWatchdogLabel);
            this.initGroupBox.Controls.Add(this.timerCounterWatchdogComboBox);
            this.initGroupBox.Controls.Add(this.reloadValueUP);
            this.initGroupBox.Controls.Add(reloadValueLabel);
            this.initGroupBox.Location = new System.Drawing.Point(12, 12);
            this.initGroupBox.Name = "initGroupBox";
            this.initGroupBox.Size = new System.Drawing.Size(382, 197);
            this.initGroupBox.TabIndex = 2;
            this.initGroupBox.TabStop = false;
            this.initGroupBox.Text = "Initialisation";
            // 
            // singleRadioButton
            // 
            this.singleRadioButton.AutoSize = true;
            this.singleRadioButton.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.singleRadioButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.singleRadioButton.Location = new System.Drawing.Point(78, 168);
            this.singleRadioButton.Name = "singleRadioButton";
            this.singleRadioButton.Size = new System.Drawing.Size(70, 17);
            this.singleRadioButton.TabIndex = 18;
            this.singleRadioButton.TabStop = true;
            this.singleRadioButton.Text = "SINGLE";
            this.singleRadioButton.UseVisualStyleBackColor = true;
            // 
            // diffRadioButton
            // 
            this.diffRadioButton.AutoSize = true;
            this.diffRadioButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.diffRadioButton.Location = new System.Drawing.Point(228, 168);
            this.diffRadioButton.Name = "diffRadioButton";
            this.diffRadioButton.Size = new System.Drawing.Size(113, 17);
            this.diffRadioButton.TabIndex = 18;
            this.diffRadioButton.TabStop = true;
            this.diffRadioButton.Text = "DIFFERENTIAL";
            this.diffRadioButton.UseVisualStyleBackColor = true;
            // 
            // outputActionComboBox
            // 
            this.outputActionComboBox.FormattingEnabled = true;
            this.outputActionComboBox.Items.AddRange(new object[] {
            "SET_LOW",
            "SET_HIGH",
            "FLIP_FLOP"});
            this.outputActionComboBox.Location = new System.Drawing.Point(276, 121);
            this.outputActionComboBox.Name = "outputActionComboBox";
            this.outputActionComboBox.Size = new System.Drawing.Size(100, 21);
            this.outputActionComboBox.TabIndex = 16;
            // 
            // interruptCheckBox
            // 
            this.interruptCheckBox.AutoSize = true;
            this.interruptCheckBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.interruptCheckBox.Location = new System.Drawing.Point(276, 148);
            this.interruptCheckBox.Name = "interruptCheckBox";
            this.interruptCheckBox.Size = new System.Drawing.Size(15, 14);
            this.interruptCheckBox.TabIndex = 14;
            this.interruptCheckBox.UseVisualStyleBackColor = true;
            // 
            // timeBaseComboBox
            // 
            this.timeBaseComboBox.FormattingEnabled = true;
            this.timeBaseComboBox.Items.AddRange(new object[] {
            "us",
            "ms",
            "s"});
            this.timeBaseComboBox.Location = new System.Drawing.Point(276, 94);
            this.timeBaseComboBox.Name = "timeBaseComboBox";
            this.timeBaseComboBox.Size = new System.Drawing.Size(100, 21);
            this.timeBaseComboBox.TabIndex = 13;
            // 
            // modeComboBox
            // 
            this.modeComboBox.FormattingEnabled = true;
            this.modeComboBox.Items.AddRange(new object[] {
            "WATCHDOG",
            "TIMER",
            "UP_COUNTER",
            "DOWN_COUTER"});
            this.modeComboBox.Location = new System.Drawing.Point(276, 41);
            this.modeComboBox.Name = "modeComboBox";
            this.modeComboBox.Size = new System.Drawing.Size(100, 21);
            this.modeComboBox.TabIndex = 10;
            // 
            // timerCounterWatchdogComboBox
            // 
            this.timerCounterWatchdogComboBox.FormattingEnabled = true;
            this.timerCounterWatchdogComboBox.Items.AddRange(new object[] {
            "0",
            "1",
            "2"});
            this.timerCounterWatchdogComboBox.Location = new System.Drawing.Point(276, 14);
            this.timerCounterWatchdogComboBox.Name = "timerCounterWatchdogComboBox";
            this.timerCounterWatchdogComboBox.Size = new System.Drawing.Size(100, 21);
            this.timerCounterWatchdogComboBox.TabIndex = 3;
            // 
            // reloadValueUP
            // 
            this.reloadValueUP.Location = new System.Drawing.Point(276, 68);
            this.reloadValueUP.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.reloadValueUP.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.reloadValueUP.Name = "reloadValueUP";
            this.reloadValueUP.Size = new System.Drawing.Size(100, 20);
            this.reloadValueUP.TabIndex = 8;
            this.reloadValueUP.Value = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            // 
            // stopButton
            // 
            this.stopButton.Enabled = false;
            this.stopButton.Location = new System.Drawing.Point(30, 50);
            this.stopButton.Name = "stopButton";
            this.stopButton.Size = new System.Drawing.Size(85, 23);
            this.stopButton.TabIndex = 7;
            this.stopButton.Text = "Stop";
            this.stopButton.UseVisualStyleBackColor = true;
            this.stopButton.Click += new System.EventHandler(this.stopButton_Click);
            // 
            // startButton
            // 
            this.startButton.Location = new System.Drawing.Point(30, 21);
            this.startButton.Name = "startButton";
            this.startButton.Size = new System.Drawing.Size(85, 23);
            this.startButton.TabIndex = 6;
            this.startButton.Text = "Start";
            this.startButton.UseVisualStyleBackColor = true;
            this.startButton.Click += new System.EventHandler(this.startButton_Click);
            // 
            // timerValueLabel
            // 
            this.timerValueLabel.AutoSize = true;
            this.timerValueLabel.Location = new System.Drawing.Point(172, 21);
            this.timerValueLabel.Name = "timerValueLabel";
            this.timerValueLabel.Size = new System.Drawing.Size(13, 13);
            this.timerValueLabel.TabIndex = 1;
            this.timerValueLabel.Text = "0";
            // 
            // timerDisplayTimer
            // 
            this.timerDisplayTimer.Interval = 50;
            this.timerDisplayTimer.Tick += new System.EventHandler(this.timerDisplayTimer_Tick);
            // 
            // timerDownStatusLabel
            // 
            this.timerDownStatusLabel.AutoSize = true;
            this.timerDownStatusLabel.Location = new System.Drawing.Point(172, 46);
            this.timerDownStatusLabel.Name = "timerDownStatusLabel";
            this.timerDownStatusLabel.Size = new System.Drawing.Size(13, 13);
            this.timerDownStatusLabel.TabIndex = 1;
            this.timerDownStatusLabel.Text = "0";
            // 
            // timerTriggerStateLabel
            // 
            this.timerTriggerStateLabel.AutoSize = true;
            this.timerTriggerStateLabel.Location = new System.Drawing.Point(172, 71);
            this.timerTriggerStateLabel.Name = "timerTriggerStateLabel";
            this.timerTriggerStateLabel.Size = new System.Drawing.Size(13, 13);
            this.timerTriggerStateLabel.TabIndex = 1;
            this.timerTriggerStateLabel.Text = "0";
            // 
            // timerOutputStateLabel
            // 
            this.timerOutputStateLabel.AutoSize = true;
            this.timerOutputStateLabel.Location = new System.Drawing.Point(172, 96);
            this.timerOutputStateLabel.Name = "timerOutputStateLabel";
            this.timerOutputStateLabel.Size = new System.Drawing.Size(13, 13);
            this.timerOutputStateLabel.TabIndex = 1;
            this.timerOutputStateLabel.Text = "0";
            // 
            // stateGroupBox
            // 
            this.stateGroupBox.Controls.Add(valueLabel);
            this.stateGroupBox.Controls.Add(downStatusLabel);
            this.stateGroupBox.Controls.Add(this.timerInterruptCounterLabel);
            this.stateGroupBox.Controls.Add(this.timerDigitalOutputsLabel);
            this.stateGroupBox.Controls.Add(this.timerOutputStateLabel);
            this.stateGroupBox.Controls.Add(this.interruptCounterLabel);
            this.stateGroupBox.Controls.Add(this.digitalOutputsLabel);
            this.stateGroupBox.Controls.Add(outputStateLabel);
            this.stateGroupBox.Controls.Add(this.timerTriggerStateLabel);
            this.stateGroupBox.Controls.Add(triggerStateLabel);
            this.stateGroupBox.Controls.Add(this.timerDownStatusLabel);
            this.stateGroupBox.Controls.Add(this.timerValueLabel);
            this.stateGroupBox.Location = new System.Drawing.Point(12, 215);
            this.stateGroupBox.Name = "stateGroupBox";
            this.stateGroupBox.Size = new System.Drawing.Size(235, 178);
            this.stateGroupBox.TabIndex = 3;
            this.stateGroupBox.TabStop = false;
            this.stateGroupBox.Text = "State";
            // 
            // timerInterruptCounterLabel
            // 
            this.timerInterruptCounterLabel.AutoSize = true;
            this.timerInterruptCounterLabel.Location = new System.Drawing.Point(172, 141);
            this.timerInterruptCounterLabel.Name = "timerInterruptCounterLabel";
            this.timerInterruptCounterLabel.Size = new System.Drawing.Size(13, 13);
            this.timerInterruptCounterLabel.TabIndex = 1;
            this.timerInterruptCounterLabel.Text = "0";
            // 
            // timerDigitalOutputsLabel
            // 
            this.timerDigitalOutputsLabel.AutoSize = true;
            this.timerDigitalOutputsLabel.Location = new System.Drawing.Point(172, 117);
            this.timerDigitalOutputsLabel.Name = "timerDigitalOutputsLabel";
            this.timerDigitalOutputsLabel.Size = new System.Drawing.Size(13, 13);
            this.timerDigitalOutputsLabel.TabIndex = 1;
            this.timerDigitalOutputsLabel.Text = "0";
            // 
            // interruptCounterLabel
            // 
            this.interruptCounterLabel.AutoSize = true;
            this.interruptCounterLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.interruptCounterLabel.Location = new System.Drawing.Point(6, 141);
            this.interruptCounterLabel.Name = "interruptCounterLabel";
            this.interruptCounterLabel.Size = new System.Drawing.Size(103, 13);
            this.interruptCounterLabel.TabIndex = 0;
            this.interruptCounterLabel.Text = "Interrupt Counter";
            // 
            // digitalOutputsLabel
            // 
            this.digitalOutputsLabel.AutoSize = true;
            this.digitalOutputsLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.digitalOutputsLabel.Location = new System.Drawing.Point(6, 117);
            this.digitalOutputsLabel.Name = "digitalOutputsLabel";
            this.digitalOutputsLabel.Size = new System.Drawing.Size(91, 13);
            this.digitalOutputsLabel.TabIndex = 0;
            this.digitalOutputsLabel.Text = "Digital Outputs";
            // 
            // controlsGroupBox
            // 
            this.controlsGroupBox.Controls.Add(this.startButton);
            this.controlsGroupBox.Controls.Add(this.triggerButton);
            this.controlsGroupBox.Controls.Add(this.stopButton);
            this.controlsGroupBox.Location = new System.Drawing.Point(253, 215);
            this.controlsGroupBox.Name = "controlsGroupBox";
            this.controlsGroupBox.Size = new System.Drawing.Size(140, 109);
            this.controlsGroupBox.TabIndex = 8;
            this.controlsGroupBox.TabStop = false;
            this.controlsGroupBox.Text = "Controls";
            // 
            // triggerButton
            // 
            this.triggerButton.Enabled = false;
            this.triggerButton.Location = new System.Drawing.Point(30, 79);
            this.triggerButton.Name = "triggerButton";
            this.triggerButton.Size = new System.Drawing.Size(85, 23);
            this.triggerButton.TabIndex = 8;
            this.triggerButton.Text = "Trigger";
            this.triggerButton.UseVisualStyleBackColor = true;
            this.triggerButton.Click += new System.EventHandler(this.triggerButton_Click);
            // 
            // TimerCounterWatchdog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(407, 405);
            this.Controls.Add(this.controlsGroupBox);
            this.Controls.Add(this.stateGroupBox);
            this.Controls.Add(this.initGroupBox);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "TimerCounterWatchdog";
            this.Text = "TimerCounterWatchdog";
            this.Load += new System.EventHandler(this.timerCounterWatchdogInterrupt_Load);
            this.initGroupBox.ResumeLayout(false);
            this.initGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.reloadValueUP)).EndInit();
            this.stateGroupBox.ResumeLayout(false);
            this.stateGroupBox.PerformLayout();
            this.controlsGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Timer timerDisplayTimer;
        private System.Windows.Forms.Label timerValueLabel;
        private System.Windows.Forms.Button startButton;
        private System.Windows.Forms.Button stopButton;
        private System.Windows.Forms.NumericUpDown reloadValueUP;
        private System.Windows.Forms.ComboBox timerCounterWatchdogComboBox;
        private System.Windows.Forms.ComboBox modeComboBox;
        private System.Windows.Forms.ComboBox outputActionComboBox;
        private System.Windows.Forms.CheckBox interruptCheckBox;
        private System.Windows.Forms.ComboBox timeBaseComboBox;
        private System.Windows.Forms.Label timerDownStatusLabel;
        private System.Windows.Forms.Label timerTriggerStateLabel;
        private System.Windows.Forms.Label timerOutputStateLabel;
        private System.Windows.Forms.GroupBox stateGroupBox;
        private System.Windows.Forms.GroupBox controlsGroupBox;
        private System.Windows.Forms.Button triggerButton;
        private System.Windows.Forms.GroupBox initGroupBox;
        private System.Windows.Forms.Label timerDigitalOutputsLabel;
        private System.Windows.Forms.Label digitalOutputsLabel;
        private System.Windows.Forms.Label interruptCounterLabel;
        private System.Windows.Forms.Label timerInterruptCounterLabel;
        private System.Windows.Forms.RadioButton singleRadioButton;
        private System.Windows.Forms.RadioButton diffRadioButton;
    }
}
