-- A small site: two controllers on line 1, their dots, two people and one operator, and a few
-- events earlier today. Load it after schema.sql.
INSERT INTO Access_Dpues VALUES (1, 1, 4, 4, 'TC344', '2.10', 'Main entrance', 1);
INSERT INTO Access_Dpues VALUES (1, 2, 1, 1, 'TC312', '2.04', 'Store room', 1);

INSERT INTO Access_Dots VALUES (1, 1, 1, 'Front door', 1, 1);
INSERT INTO Access_Dots VALUES (1, 1, 2, 'Back door', 1, 1);
INSERT INTO Access_Dots VALUES (1, 1, 64, 'Relay 1', 3, 0);
INSERT INTO Access_Dots VALUES (1, 1, 68, 'Siren', 3, 0);
INSERT INTO Access_Dots VALUES (1, 1, 80, 'Exit button', 2, 0);
INSERT INTO Access_Dots VALUES (1, 1, 96, 'Front door lock', 4, 0);
INSERT INTO Access_Dots VALUES (1, 2, 1, 'Store room door', 1, 6);

INSERT INTO Access_Personnel VALUES (1, 'Lovelace', 'Ada', 'P001', 1001);
INSERT INTO Access_Personnel VALUES (2, 'Turing', 'Alan', 'P002', 1002);

INSERT INTO Access_Operator VALUES ('admin', 'secret');

INSERT INTO Access_TransEvent (EVTime, LineID, DPUID, DotID, EVCode) VALUES (datetime('now', 'localtime', '-3 minutes'), 1, 1, 1, 16);
INSERT INTO Access_TransCard (EVTime, LineID, DPUID, DotID, EVCode, CardNO, PersonnelID) VALUES (datetime('now', 'localtime', '-4 minutes'), 1, 1, 1, 54, '1001', 1);
INSERT INTO Access_TransArea (EVTime, LineID, DPUID, DotID, EVCode, CardNO, PersonnelID) VALUES (datetime('now', 'localtime', '-2 minutes'), 1, 2, 1, 56, '1002', 2);
